/*
 * Supplies translated text for property-grid attributes and for Windows Forms controls, reading it
 * from in-memory hashtables. The two attribute classes ask TranslationStore for a description or
 * category by key and keep their original text when the lookup returns null. TranslationStore
 * fills its four static tables lazily by handing them to TranslationData.PopulateTables with a
 * fixed culture of "ja". Each entry point checks its own table for null first, so whichever is
 * called first triggers the fill. Control localization finds a per-control table by control name
 * or base-type name, then walks the control, its tool tips, strips, menus, grid columns and child
 * controls, replacing each non-empty text the table has a key for.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Resolves its description lazily: the key waits in baseName until Description is first read, and
/// then the translated text, if the store has one, replaces DescriptionValue.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal class LocalizedDescriptionAttribute : DescriptionAttribute
{
    /// <summary>
    /// Lookup key still pending; set to null once the lookup has run, so each instance queries the
    /// store at most once, whether or not a translation was found.
    /// </summary>
    private string baseName;

    /// <summary>
    /// With a single argument the key doubles as the fallback text, so an untranslated key is shown
    /// as written.
    /// </summary>
    public LocalizedDescriptionAttribute(string description) : base(description)
    {
        this.baseName = description;
        this.DescriptionValue = description;
    }

    /// <summary>
    /// Constructor that takes the lookup key and the description used when no translation exists.
    /// </summary>
    public LocalizedDescriptionAttribute(string description, string defaultDescription) : base(description)
    {
        // Example: with ("PropX", "Width of X") the getter shows the store's text for "PropX" if
        // there is one, else "Width of X".
        this.baseName = description;
        this.DescriptionValue = defaultDescription;
    }

    public override string Description
    {
        get
        {
            // Runs on the first read only: baseName is cleared even when nothing is found, so
            // tables changed later are not seen by this instance.
            if (this.baseName != null)
            {
                string localizedString = TranslationStore.GetDescription(this.baseName);
                if (localizedString != null)
                {
                    this.DescriptionValue = localizedString;
                }
                this.baseName = null;
            }
            // base.Description returns DescriptionValue, which now holds either the translation or
            // the fallback set by the constructor.
            return base.Description;
        }
    }
}

/// <summary>
/// Translates category names; CategoryAttribute calls GetLocalizedString itself when Category is
/// first read and keeps a non-null result.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal class LocalizedCategoryAttribute : CategoryAttribute
{
    public LocalizedCategoryAttribute(string category) : base(category)
    {
    }

    protected override string GetLocalizedString(string value)
    {
        // Reads propertyNamesToDisplayNames. PopulateTables adds entries only to
        // stringsToTranslations, so this table stays empty and value is returned.
        string localizedString = TranslationStore.GetCategory(value);
        if (localizedString == null)
        {
            // Returning the untranslated value keeps the category name visible rather than blank.
            return value;
        }
        return localizedString;
    }
}


/// <summary>
///  Looks up translated strings and applies them to the texts of controls.
///  </summary>
internal class TranslationStore
{

    #region fields

    /// <summary>
    /// Key to description text, read by GetDescription; its null state is one of the checks that
    /// trigger the lazy fill.
    /// </summary>
    private static Hashtable propertyNamesToDescriptions=null;
    private static Hashtable propertyNamesToDisplayNames=null;
    /// <summary>
    /// Maps a control's Name, or a base-type name without its namespace, to a Hashtable of source
    /// text to translated text applied to that control's whole subtree.
    /// </summary>
    private static Hashtable controlsToHash=null;
    /// <summary>
    /// Plain source text to translation, read by Localize.
    /// </summary>
    private static Hashtable stringsToTranslations=null;

    #endregion
    /// <summary>
    /// Creates all four tables before filling them, so afterwards none is null and later lookups
    /// skip this method. Fresh tables matter because PopulateTables uses Hashtable.Add, which
    /// throws on a key already present. The culture is fixed to "ja", so the current UI culture
    /// does not change what is loaded.
    /// </summary>
    private static void SetAllHashTables()
    {
        //PropertyDescriptions : string descriptions for property names
        propertyNamesToDescriptions = new Hashtable();
        propertyNamesToDisplayNames = new Hashtable();

        //stringsToTranslations : translations of plain strings
        stringsToTranslations = new Hashtable();

        //controlToHash : Group all hash tables for each control type
        controlsToHash = new Hashtable();

        // Call the classs to add elements to the Hashtables
        TranslationData.PopulateTables(propertyNamesToDescriptions, propertyNamesToDisplayNames, stringsToTranslations, controlsToHash, "ja");
    }

    /// <summary>
    /// Returns null for a missing key, since the Hashtable indexer yields null for absent keys;
    /// LocalizedDescriptionAttribute treats null as keep the default.
    /// </summary>
    internal static string GetDescription(string basename)
    {
        if (propertyNamesToDescriptions == null)
        {
            SetAllHashTables();
        }
        return ((string)propertyNamesToDescriptions[basename]);
    }
    internal static string GetCategory(string basename)
    {
        if (propertyNamesToDisplayNames == null)
        {
            SetAllHashTables();
        }
        return ((string)propertyNamesToDisplayNames[basename]);
    }

    /// <summary>
    /// Unlike GetDescription and GetCategory this never returns null for a missing key: an unlisted
    /// "Hello" comes back as "Hello". text must not be null, because the Hashtable indexer throws
    /// on a null key.
    /// </summary>
    internal static string Localize(string text)
    {
        if (stringsToTranslations == null)
        {
            SetAllHashTables();
        }
        string translated = (string)stringsToTranslations[text];
        if (translated == null)
        {
            return text;
        }
        return translated;
    }
    

    /// <summary>
    /// This function looks up a control for string replacements.
    /// </summary>
    internal static void LocalizeControl(Control aControl, IContainer container)
    {
        if (controlsToHash == null)
        {
            SetAllHashTables();
        }
        // Only the control's own Name is tried, not its type names; a control whose Name has no
        // table is left untouched. The table found is applied to the control and, through
        // recursion in LocalizeControlTexts, to every descendant.
        if (controlsToHash!=null && controlsToHash.Contains(aControl.Name))
        {
            Hashtable aControlsPropertyNamesHashTable = (Hashtable)controlsToHash[aControl.Name];
            LocalizeControlTexts(aControl, container, aControlsPropertyNamesHashTable);
        }
    }
    /// <summary>
    /// This function looks up a control and its base types for string replacements and
    /// also replaces strings in the given additional objects (context menus, list view columns,
    /// file dialogs and lists).
    /// </summary>
    internal static void LocalizeControlTree(Control aControl, IContainer container, object[] characteristics)
    {
        if (controlsToHash == null)
        {
            SetAllHashTables();
        }
        if (controlsToHash != null)
        {
            // Starts with the instance Name as the key and then moves through base types, so the
            // concrete type's own name is never tried, only its ancestors'.
            Type ctrType = aControl.GetType();
            string nameOfControl = aControl.Name;
            while (true)
            {
                // Every matching key applies its table, so one control can be translated once for
                // its Name and again for each ancestor type with a table; later tables see text
                // already replaced by earlier ones.
                if (controlsToHash.Contains(nameOfControl))
                {
                    Hashtable aControlsPropertyNamesHashTable = (Hashtable)controlsToHash[nameOfControl];
                    LocalizeControlTexts(aControl, container, aControlsPropertyNamesHashTable);
                    // The extra objects are translated with each matching table, in the same order
                    // as the control.
                    if(characteristics != null)
                        for(int i=0;i<characteristics.GetLength(0);i++)
                            InitializeAPropertyObject(characteristics[i], aControlsPropertyNamesHashTable);
                }

                // Example: for a form named "mainForm" of type App.MainForm the keys tried are
                // "mainForm", "Form", "ContainerControl", "ScrollableControl" and "Control"; the
                // next base, Component, is not a Control, which ends the loop.
                ctrType = ctrType.BaseType;
                if (!typeof(System.Windows.Forms.Control).IsAssignableFrom(ctrType))
                    break;
                // use FullName in case there are conflicting namespaces/class-names
			    nameOfControl =ctrType.FullName.Replace(ctrType.Namespace + ".", string.Empty);

            }
        }
    }
    /// <summary>
    /// Same type walk with no extra objects.
    /// </summary>
    internal static void LocalizeControlTree(Control aControl, IContainer container)
    {
        LocalizeControlTree(aControl, container, null);
    }
    /// <summary>
    /// This function scans the control and recursively scans all the Contols within the control.
    /// </summary>
    internal static void LocalizeControlTexts(Control aControl, IContainer container, Hashtable aControlsPropertyNamesHashTable)
    {
        //for Text
        string stringToReplace = TranslateText(aControl.Text,aControlsPropertyNamesHashTable);
        // A null result means empty text or no entry, so the property keeps its value.
        if (stringToReplace != null) aControl.Text = stringToReplace;

        //for ContextMenu
        if (aControl.ContextMenuStrip != null)
        {
            // Context menu items get only their Text translated, nested drop-down items included;
            // their tool tips are not touched.
            LocalizeToolStripItems(aControl.ContextMenuStrip.Items, aControlsPropertyNamesHashTable);
        }

        //for ToolTip
        if ((aControl is System.Windows.Forms.UserControl) && container==null)
            foreach (System.Reflection.FieldInfo fieldInfo in aControl.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                // GetFields with these flags does not return private fields declared in base
                // classes, so only tool tips held in fields of the concrete type or accessible
                // from it are collected.
                if (fieldInfo.FieldType == typeof(System.Windows.Forms.ToolTip))
                {
                    ToolTip aToolTip = fieldInfo.GetValue(aControl) as ToolTip;
                    // The Container is created on the first tool tip found and is passed down to
                    // child controls at the end of this method, so their tool tips from the same
                    // set are translated too.
                    if (container==null) container = new System.ComponentModel.Container();
                    container.Add(aToolTip);
                }
            }
        
        // Each ToolTip in the container is asked for this control's text; GetToolTip returns an
        // empty string when none is set, which TranslateText turns into null, so nothing is
        // written.
        if(container!=null)
        foreach (object component in container.Components)
        {
            ToolTip aToolTip = component as ToolTip;
            if (aToolTip != null)
            {
                stringToReplace = TranslateText(aToolTip.GetToolTip(aControl), aControlsPropertyNamesHashTable);
                if (stringToReplace != null) aToolTip.SetToolTip(aControl, stringToReplace);
            }
        }

        // Runs after Text has been translated, so the link markers may come from the translated
        // text.
        if (aControl is System.Windows.Forms.LinkLabel)
        {
            string stringText = aControl.Text;
            LinkLabel thisLinkLabel = null;
            if (aControl is System.Windows.Forms.LinkLabel)
                thisLinkLabel = (LinkLabel)aControl;
            // Only the first '<' and the first '>' define the range, while every bracket in the
            // text is removed.
            int minIndex = stringText.IndexOf('<');
            int maxIndex = stringText.IndexOf('>');
            if (minIndex > -1 && maxIndex > -1 && maxIndex > minIndex)
            {
                stringText = stringText.Replace("<","");
                stringText = stringText.Replace(">", "");
                thisLinkLabel.Text = stringText;
                // The length excludes both brackets: for "Click <here> now" minIndex is 6 and
                // maxIndex 11, the text becomes "Click here now" and LinkArea(6, 4) covers "here".
                thisLinkLabel.LinkArea = new LinkArea(minIndex, maxIndex - minIndex - 1);
            }
            else
            {
                // Without a bracket pair the whole text becomes the link; this also happens when
                // no translation was made.
                thisLinkLabel.LinkArea = new LinkArea(0, stringText.Length);
            }
        }

        //for ToolStrip Items - menus,buttons and combo items
        if (aControl is System.Windows.Forms.ToolStrip)
        {
            // This pass covers top-level item text and tool tips and the text of drop-down
            // children; the InitializeToolStrip call below walks the same items again and also
            // reaches nested tool tips and ToolStripComboBox lists.
            foreach (ToolStripItem menuItem in ((System.Windows.Forms.ToolStrip)aControl).Items)
            {
                //For text of menu items
                stringToReplace = TranslateText(menuItem.Text, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) menuItem.Text = stringToReplace;

                // For Tool Tip Text in buttons
                stringToReplace = TranslateText(menuItem.ToolTipText, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) menuItem.ToolTipText = stringToReplace;

                //For menu with sub-menu item. Recursively find submenu
                ToolStripItemCollection menuItemColl = (menuItem as ToolStripDropDownItem)?.DropDownItems;
                if (menuItemColl != null)
                    LocalizeToolStripItems(menuItemColl, aControlsPropertyNamesHashTable);
            }
        }


        if (aControl is System.Windows.Forms.ToolStrip)
            InitializeToolStrip(((ToolStrip)aControl).Items, aControlsPropertyNamesHashTable);

        // StatusStrip derives from ToolStrip, so a status strip has also passed the ToolStrip
        // checks above.
        if (aControl is System.Windows.Forms.StatusStrip)
            InitializeToolStrip(((StatusStrip)aControl).Items, aControlsPropertyNamesHashTable);

        if (aControl is System.Windows.Forms.TabPage)
        {
            TabPage aTabPage = (TabPage)aControl;
            stringToReplace = TranslateText(aTabPage.ToolTipText, aControlsPropertyNamesHashTable);
            if (stringToReplace != null) aTabPage.ToolTipText = stringToReplace;
        }
        Form aForm = aControl as Form;
        // Items of the form's main menu strip get text-only translation here.
        if (aForm != null && aForm.MainMenuStrip != null)
             LocalizeToolStripItems(aForm.MainMenuStrip.Items, aControlsPropertyNamesHashTable);

        DataGridView aGrid = aControl as DataGridView;
        if (aGrid != null)
            InitializeDataGrid(aGrid, aControlsPropertyNamesHashTable);

        //Dig in recursively to find inner controls
        foreach (Control innerControl in aControl.Controls)
        {
            // Children use the parent's table and the same container; their own Names are not
            // looked up.
            LocalizeControlTexts(innerControl, container, aControlsPropertyNamesHashTable);
        }
    }

    /// <summary>
    /// Recursive text-only walk over menu items and their drop-down children; tool tip texts are
    /// left as they are.
    /// </summary>
    internal static void LocalizeToolStripItems(ToolStripItemCollection menuItems, Hashtable aControlsPropertyNamesHashTable)
    {
        foreach (ToolStripItem menuItem in menuItems)
        {
            //Text
            string stringToReplace = TranslateText(menuItem.Text, aControlsPropertyNamesHashTable);
            if (stringToReplace != null) menuItem.Text = stringToReplace;

            //Check for more sub-menus
            ToolStripItemCollection menuItemColl = (menuItem as ToolStripDropDownItem)?.DropDownItems;
            if (menuItemColl != null)
                LocalizeToolStripItems(menuItemColl, aControlsPropertyNamesHashTable);
        }
    }

    /// <summary>
    /// The order of tests matters: ListView.ColumnHeaderCollection also implements IList, so
    /// testing IList first would send columns to InitializeIList, where ColumnHeader objects are
    /// not strings and nothing would change. Objects of any other type are ignored.
    /// </summary>
    private static void InitializeAPropertyObject(object characteristics, Hashtable aControlsPropertyNamesHashTable)
    {
        if (characteristics is ContextMenuStrip)
            LocalizeToolStripItems(((ContextMenuStrip)characteristics).Items, aControlsPropertyNamesHashTable);
        else if (characteristics is System.Windows.Forms.ListView.ColumnHeaderCollection)
            InitializeListView((System.Windows.Forms.ListView.ColumnHeaderCollection)characteristics, aControlsPropertyNamesHashTable);
        else if (characteristics is System.Windows.Forms.FileDialog)
            InitializeFileDialog((System.Windows.Forms.FileDialog)characteristics, aControlsPropertyNamesHashTable);
        else if (characteristics is IList) {
            InitializeIList((IList)characteristics, aControlsPropertyNamesHashTable);
        }
    }

    private static void InitializeListView(System.Windows.Forms.ListView.ColumnHeaderCollection columns, Hashtable aControlsPropertyNamesHashTable)
    {
        if (columns != null)
        {
            foreach (System.Windows.Forms.ColumnHeader colheader in columns)
            {
                //Text
                string stringToReplace = TranslateText(colheader.Text, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) colheader.Text = stringToReplace;
            }
        }
    }
    private static void InitializeFileDialog(System.Windows.Forms.FileDialog theDialog, Hashtable aControlsPropertyNamesHashTable)
    {
        if (theDialog != null)
        {
            string stringToReplace = TranslateText(theDialog.Title, aControlsPropertyNamesHashTable);
            if (stringToReplace != null)
                theDialog.Title = stringToReplace;

            // Filter is matched as one whole string, so the key must equal the complete filter
            // such as "Text files|*.txt|All files|*.*".
            stringToReplace = TranslateText(theDialog.Filter, aControlsPropertyNamesHashTable);
            if (stringToReplace != null)
                theDialog.Filter = stringToReplace;
        }
    }


    private static void InitializeDataGrid(DataGridView aGrid, Hashtable aControlsPropertyNamesHashTable)
    {
        if (aGrid != null && aGrid.Columns != null) {
            foreach (DataGridViewColumn aCol in aGrid.Columns) {
                string stringToReplace = TranslateText(aCol.HeaderText, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) aCol.HeaderText = stringToReplace;
            }
        }
    }

    /// <summary>
    /// Unlike LocalizeToolStripItems this also translates tool tip texts at every level and the
    /// string items of each ToolStripComboBox.
    /// </summary>
    private static void InitializeToolStrip(ToolStripItemCollection toolStripItems, Hashtable aControlsPropertyNamesHashTable)
    {
        if (toolStripItems != null)
        {
            foreach (ToolStripItem aToolStripItem in toolStripItems)
            {
                //Text
                string stringToReplace = TranslateText(aToolStripItem.Text, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) aToolStripItem.Text = stringToReplace;

                // For Tool Tip Text in buttons
                stringToReplace = TranslateText(aToolStripItem.ToolTipText, aControlsPropertyNamesHashTable);
                if (stringToReplace != null) aToolStripItem.ToolTipText = stringToReplace;

                // Recursive ToolStripitems
                if(aToolStripItem is ToolStripDropDownItem) {
                    InitializeToolStrip(((ToolStripDropDownItem)aToolStripItem).DropDownItems, aControlsPropertyNamesHashTable);
                }
                else if (aToolStripItem is ToolStripComboBox)
                    InitializeIList(((ToolStripComboBox)aToolStripItem).Items, aControlsPropertyNamesHashTable);

            }
        }
    }


    /// <summary>
    /// Central lookup: returns null for null or empty input, which also keeps the Hashtable indexer
    /// from seeing a null key, and for text with no entry. Every caller writes back only a non-null
    /// result.
    /// </summary>
    internal static string TranslateText(string stringToCheck, Hashtable aPropertyNamesHashTable)
    {
        if (!String.IsNullOrEmpty(stringToCheck))
            return (string)aPropertyNamesHashTable[stringToCheck];
        return null;
    }

    /// <summary>
    /// This methods tries to replace all the characteristics that are strings like the columns names of a DataGrid,
    /// the list of items of a ComboBox, the text for a ToolStripComboBox and the filters and captions of the 
    /// FolderBrowser and OpenFileDialog controls
    /// </summary>
    private static void InitializeIList(IList characteristics, Hashtable aControlsPropertyNamesHashTable)
    {
        // Read-only lists are skipped because setting an item on them throws; items that are not
        // strings, such as data objects in a combo box, stay in place.
        if (characteristics != null && !characteristics.IsReadOnly)
        {
            for (int i = 0; i < characteristics.Count; i++)
            {
                string s = characteristics[i] as string;
                if (s != null)
                {
                    s = TranslateText(s, aControlsPropertyNamesHashTable);
                    if (s != null)
                        characteristics[i] = s;
                }
            }
        }
    }
}
