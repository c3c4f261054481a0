/*
 * Control type with no members of its own.
 */
using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common.FunctionClass.FuncType;

namespace JalneZo
{
    public class FunctionDisplayControl : Control
    {
   
    }
}
