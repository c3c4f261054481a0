// Stand-in for the shared controls library's visual-state helper (C1.WPF.VisualStateHelper), holding only what the
// media player's slider (018) calls: it hands the state change on to WPF's VisualStateManager.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Moves controls between the visual states of their templates.
    /// </summary>
    public static class VisualStateHelper
    {
        /// <summary>
        /// Moves <paramref name="control"/> to the state <paramref name="stateName"/>; false when its template has no such state.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            return VisualStateManager.GoToState(control, stateName, useTransitions);
        }
    }
}
