/*
 * Defines four item kinds, Primary through Quaternary, numbered zero to three.
 */
using C1.Schedule;
using C1.WPF.Schedule.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

internal enum ItemKind
{
	Primary,
	Secondary,
	Tertiary,
	Quaternary
}
