/*
 * Defines the formatting rules that ExpressionHighlighter groups by SyntaxType; each constructor
 * sets that type, and every subclass derives from RegexRule, so it carries a regex Expression with
 * a default pattern.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using C1.WPF;

namespace C1.WPF.ExpressionEditor
{
    public class BaseRule
    {
        public SyntaxType SyntaxType { get; set; }
        
        public Brush Foreground { get; set; }
        public FontWeight FontWeight { get; set; }

        public FontStyle FontStyle { get; set; }

        public BaseRule()
        {
            // None matches no group in InitRules, so a bare BaseRule is ignored.
            SyntaxType = SyntaxType.None;
        }
    }

    public class FieldRule : RegexRule
    {
        public List<string> Fields { get; set; }

        /// <summary>
        /// The first character class admits '[', a letter or '_', and a literal ']' must close the
        /// match, so "[Price]" is one match whose value, brackets included, is compared against
        /// Fields.
        /// </summary>
        public FieldRule() : base(@"[[a-zA-Z_][a-zA-Z0-9_]*]")
        {
            SyntaxType = SyntaxType.Field;

            Fields = new List<string>();
        }
    }

    public class FunctionsRule : RegexRule
    {
        public List<string> Functions { get; set; }

        public FunctionsRule() : base(@"[a-zA-Z_][a-zA-Z0-9_]*")
        {
            SyntaxType = SyntaxType.Functions;

            Functions = new List<string>();
        }
    }

    public class KeyWordsRule : RegexRule
    {
        public string WordStrings
        {
            set
            {
                // Appends rather than replaces, so setting it twice keeps both sets; "and  or"
                // adds "and" and "or", and empty pieces are skipped.
                foreach (var word in Regex.Split(value, @"\s+"))
                {
                    if (string.IsNullOrWhiteSpace(word))
                        continue;
                    Keywords.Add(word.Trim());
                }
            }
        }
        public List<string> Keywords { get; private set; }


        public KeyWordsRule() : base(@"[a-zA-Z_][a-zA-Z0-9_]*")
        {
            SyntaxType = SyntaxType.Keyword;
            Keywords = new List<string>();
        }
    }

    public class NumberRule : RegexRule
    {
        /// <summary>
        /// Matches "42" and "3.14" as single numbers; word boundaries keep the digit in "x1" from
        /// matching.
        /// </summary>
        public NumberRule() : base(@"\b(?:[0-9]*\.)?[0-9]+\b")
        {
            SyntaxType = SyntaxType.Number;
        }
    }

    public class RegexRule : BaseRule
    {
        public string Expression { get; set; }

        public RegexRule() : this(string.Empty)
        {            
        }

        public RegexRule(string expression)
        {
            SyntaxType = SyntaxType.Regex;
            Expression = expression;            
        }
    }

    public class RuleCollection :  List<BaseRule>
    {
        public RuleCollection()
        {
            
        }
    }

    public class StringRule : RegexRule
    {
        /// <summary>
        /// Matches a double-quoted string on one line where a backslash escapes the next character.
        /// </summary>
        public StringRule():base(@"""[^""\\\r\n]*(?:\\.[^""\\\r\n]*)*""")
        {
            SyntaxType = SyntaxType.String;
        }
    }
}
