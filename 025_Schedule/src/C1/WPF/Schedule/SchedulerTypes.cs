using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace C1.WPF.Schedule
{
    /// <summary>
    /// A control that hosts schedule views.
    /// </summary>
    public interface IScheduleHost
    {
    }

    /// <summary>
    /// A control that owns a scheduler's data.
    /// </summary>
    public interface ISchedulerOwner
    {
    }

    /// <summary>
    /// The date and time the scheduler treats as active.
    /// </summary>
    public class ActiveDateTime
    {
    }

    /// <summary>
    /// The view model behind a scheduler's views.
    /// </summary>
    public class C1SchedulerViewModel
    {
    }

    /// <summary>
    /// A list of dates (bolded or visible dates) that tells its listeners when it changes.
    /// </summary>
    public class DateList : ObservableCollection<DateTime>
    {
    }

    /// <summary>
    /// The property setters given as a scheduler's XAML content.
    /// </summary>
    public class NestedPropertySetterCollection : ObservableCollection<SetterBase>
    {
    }

    /// <summary>
    /// The elements a layout host covers, listed under their key.
    /// </summary>
    public class CoveredElementsCollection : Dictionary<object, IList<FrameworkElement>>
    {
    }

    /// <summary>
    /// Puts a property in a category of the property grid.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event)]
    internal sealed class LayoutCategoryAttribute : CategoryAttribute
    {
        public LayoutCategoryAttribute(string category) : base(category)
        {
        }
    }

    /// <summary>
    /// The description of a property in the property grid: the localized text of the key, else
    /// the given text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Event)]
    internal sealed class PropertyDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _key;

        public PropertyDescriptionAttribute(string key, string description) : base(description)
        {
            _key = key;
        }

        public override string Description
        {
            get { return Properties.Resources.GetString(_key) ?? base.Description; }
        }
    }
}
