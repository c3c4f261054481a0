/*
 * Supplies static helpers: a sealed data template that renders a Lines element, and a script
 * runner that returns no value.
 */
using System;
using System.Windows;
using C1.WPF.C1Chart;

internal class ScriptHost
{
    public static object CreateTemplate(Type type)
    {
        DataTemplate result = new DataTemplate();
        result.VisualTree = new FrameworkElementFactory(typeof(Lines));
        // Sealing makes the template read-only before it is handed out.
        result.Seal();

        return result;
    }

    public static object RunScript(string name)
    {
        // With a null result, FunctionSeries turns each script-computed point into NaN.
        return null;
    }
}
