/*
 * Lets color scales supply indexed legend entries: count, name, style.
 */
using C1.Chart;

internal interface ILegendItemProvider
{
    int GetItemsCount();

    string GetItemName(int index);

    _Style GetItemStyle(int index);
}
