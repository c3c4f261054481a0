// Stand-in for the preview engine's expressions, input actions, serializer helpers and messages
// (outside code).
using System;
using System.Collections;
using System.Collections.Generic;
using C1.C1Preview.NativeSerialization;

namespace C1.C1Preview
{
    /// <summary>A script expression (the text of a calculated value or sort key).</summary>
    public class Expression : IC1NativeSerializable
    {
        private const int TextPropId = 1;

        public Expression()
        {
        }

        public string Text { get; set; }

        public void AssignFrom(Expression source)
        {
            Text = source.Text;
        }

        /// <summary>Whether the expression has text to save.</summary>
        internal bool ShouldSerialize()
        {
            return !string.IsNullOrEmpty(Text);
        }

        void IC1NativeSerializable.Serialize(SerializationWriter writer)
        {
            writer.WriteStr(TextPropId, Text);
        }

        void IC1NativeSerializable.Deserialize(SerializationReader reader)
        {
            while (reader.Next())
            {
                if (reader.PropId == TextPropId)
                    Text = reader.ReadStr();
            }
        }
    }

    /// <summary>What an input action does: its link.</summary>
    public class ActionHandlerLink
    {
        public ActionHandlerLink(C1Hyperlink hyperlink)
        {
            Hyperlink = hyperlink;
        }

        public C1Hyperlink Hyperlink { get; private set; }

        /// <summary>The PDF button action for the link: a page jump (GoTo) or a URI.</summary>
        internal ActionElement.ActionEntry CreateActionInfo(int currentPage, int pageCount)
        {
            C1LinkTargetPage page = Hyperlink.LinkTarget as C1LinkTargetPage;
            if (page != null)
            {
                ActionElement.ActionEntry entry = new ActionElement.ActionEntry(ActionKind2.GoTo);
                switch (page.PageJumpType)
                {
                    case PageJumpTypeEnum.First: entry.PageNumber = 1; break;
                    case PageJumpTypeEnum.Last: entry.PageNumber = pageCount; break;
                    case PageJumpTypeEnum.Next: entry.PageNumber = Math.Min(currentPage + page.PageNo, pageCount); break;
                    case PageJumpTypeEnum.Previous: entry.PageNumber = Math.Max(currentPage - page.PageNo, 1); break;
                    default: entry.PageNumber = page.PageNo; break;
                }
                return entry;
            }
            string url = Hyperlink.PdfURL;
            return string.IsNullOrEmpty(url) ? null : new ActionElement.ActionEntry(ActionKind2.Uri, url);
        }
    }

    /// <summary>A user action (click, mouse enter, ...) and what it does.</summary>
    public class InputAction
    {
        public InputAction(UserActionEnum userAction, ActionHandlerLink actionHandler)
        {
            UserAction = userAction;
            ActionHandler = actionHandler;
        }

        public UserActionEnum UserAction { get; private set; }

        public ActionHandlerLink ActionHandler { get; private set; }
    }

    /// <summary>The input actions of a field, read from their text form.</summary>
    public class InputActionCollection : List<InputAction>
    {
        /// <summary>
        /// Reads "Action=link" pairs separated by ';' (such as "Click=#page2;MouseEnter=http://x"); a
        /// text without '=' is a click on that link.
        /// </summary>
        public static InputActionCollection Parse(string text)
        {
            InputActionCollection actions = new InputActionCollection();
            foreach (string part in text.Split(';'))
            {
                if (part.Trim().Length == 0)
                    continue;
                int eq = part.IndexOf('=');
                UserActionEnum action = UserActionEnum.Click;
                string link = part;
                if (eq > 0)
                {
                    action = (UserActionEnum)Enum.Parse(typeof(UserActionEnum), part.Substring(0, eq).Trim(), true);
                    link = part.Substring(eq + 1);
                }
                actions.Add(new InputAction(action, new ActionHandlerLink(C1Hyperlink.Parse(link))));
            }
            return actions;
        }
    }
}

namespace C1.C1Preview.Localization
{
    /// <summary>The preview engine's messages.</summary>
    internal static class Strings
    {
        internal static class DocumentBody
        {
            internal static class Errors
            {
                internal static string NewInlineLineCanBeUsedOnlyInInlineFlow
                {
                    get { return "A new inline line can be started only in an inline flow (the stacking is {0})."; }
                }
            }
        }
    }
}

namespace C1.C1Preview.DataBinding
{
    /// <summary>Serializes a collection: its items one after another.</summary>
    internal sealed class CollectionSerializer
    {
        internal static readonly CollectionSerializer Instance = new CollectionSerializer();

        private CollectionSerializer()
        {
        }
    }
}
