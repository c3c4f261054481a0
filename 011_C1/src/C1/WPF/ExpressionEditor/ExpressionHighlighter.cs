/*
 * Colors expression text by sorting regex-based rules into six groups by their SyntaxType and then
 * matching them against text. InitRules must run first to fill the group lists, and UpdateFields
 * and UpdateFunctionss later swap the name lists those rules compare against. Highlight formats
 * one match directly in a WPF flow document at a TextPointer, while Tokenize reports every match
 * as Token offsets into a plain string. Both scan the groups in the same order: keywords,
 * functions, fields, numbers, strings, then plain regex rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using C1.WPF;
using C1.WPF.ExpressionEditor;

internal class ExpressionHighlighter : IHighlighter
{
    /// <summary>
    /// One list per rule group, filled by InitRules; the list a rule lands in decides its
    /// precedence in Highlight and its position in Tokenize's output.
    /// </summary>
    List<KeyWordsRule> _keywordRules;
    List<NumberRule> _numberRules;
    List<StringRule> _stringRules;
    List<RegexRule> _regexRules;
    List<FieldRule> _fieldRules;
    List<FunctionsRule> _functionsRules; 
    public ExpressionHighlighter()
    {
        _keywordRules = new List<KeyWordsRule>();
        _numberRules = new List<NumberRule>();
        _stringRules = new List<StringRule>();
        _regexRules = new List<RegexRule>();
        _fieldRules = new List<FieldRule>();
        _functionsRules = new List<FunctionsRule>();
    }

    /// <summary>
    /// Routes each rule by its SyntaxType rather than its class, so a RegexRule subclass lands in
    /// its own group because its constructor overwrites SyntaxType. Rules whose SyntaxType matches
    /// no case, such as a BaseRule left at None, are dropped. Calling it again appends to the
    /// existing lists.
    /// </summary>
    public void InitRules(List<BaseRule> rules)
    {
        foreach (var rule in rules)
        {
            switch (rule.SyntaxType)
            {
                case SyntaxType.Regex:
                    _regexRules.Add(rule as RegexRule);
                    break;
                case SyntaxType.Keyword:
                    _keywordRules.Add(rule as KeyWordsRule);
                    break;
                case SyntaxType.Number:
                    _numberRules.Add(rule as NumberRule);
                    break;
                case SyntaxType.String:
                    _stringRules.Add(rule as StringRule);
                    break;
                case SyntaxType.Field:
                    _fieldRules.Add(rule as FieldRule);
                    break;
                case SyntaxType.Functions:
                    _functionsRules.Add(rule as FunctionsRule);
                    break;
            }
        }
    }

    /// <summary>
    /// Reads only the text of the run that begins at pointer, so text in other runs is not seen.
    /// Groups are tried in fixed order and the method returns after formatting the first accepted
    /// match, so one call changes at most one range; a keyword hit wins over any function, field,
    /// number or string hit in the same run.
    /// </summary>
    public void Highlight(TextPointer pointer)
    {
        string textRun = pointer.GetTextInRun(LogicalDirection.Forward);

        foreach (KeyWordsRule rule in _keywordRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                // A generic identifier match counts only if it equals a listed keyword ignoring
                // case; for Keywords ["and"] and the run "a AND b", "a" is skipped and "AND" at
                // index 2, length 3 is formatted.
                foreach(var wordString in rule.Keywords)
                    if (string.Equals(match.Value, wordString, StringComparison.CurrentCultureIgnoreCase))
                    {
                        DoHighlighter(match, pointer, rule);
                        return;
                    }
            }
        }
        foreach (FunctionsRule rule in _functionsRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                foreach (var fnc in rule.Functions)
                    if (string.Equals(match.Value, fnc, StringComparison.CurrentCultureIgnoreCase))
                    {
                        DoHighlighter(match, pointer, rule);
                        return;
                    }
            }
        }
        foreach (FieldRule rule in _fieldRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                foreach (var fldName in rule.Fields)
                    if (string.Equals(match.Value, fldName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        DoHighlighter(match, pointer, rule);
                        return;
                    }
            }
        }
        // Number, string and plain regex rules take their first match with no list check.
        foreach (NumberRule rule in _numberRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                DoHighlighter(match, pointer, rule);
                return;
            }

        }
        foreach (StringRule rule in _stringRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                DoHighlighter(match, pointer, rule);
                return;
            }
        }
        foreach (RegexRule rule in _regexRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(textRun);

            foreach (Match match in matches)
            {
                DoHighlighter(match, pointer, rule);
                return;
            }
        }
    }

    /// <summary>
    /// Match offsets are counted from position within a single text run, where each character is
    /// one symbol, so GetPositionAtOffset lands on the matched characters. The rule's foreground,
    /// weight and style are then applied to that range.
    /// </summary>
    private void DoHighlighter(Match match, TextPointer position, BaseRule rule)
    {
        TextPointer start = position.GetPositionAtOffset(match.Index);
        TextPointer end = start.GetPositionAtOffset(match.Length);
        TextRange range = new TextRange(start, end);
        range.ApplyPropertyValue(TextElement.ForegroundProperty, rule.Foreground);
        range.ApplyPropertyValue(TextElement.FontWeightProperty, rule.FontWeight);
        range.ApplyPropertyValue(TextElement.FontStyleProperty, rule.FontStyle);
    }

    /// <summary>
    /// Lazily yields a Token for every accepted match of every rule, grouped by rule order rather
    /// than sorted by position, so tokens can overlap, for example a keyword inside a string. A
    /// match equal to two list entries, such as "and" and "AND", yields two identical tokens.
    /// StartIndex and Length refer to inputText.
    /// </summary>
    public IEnumerable<Token> Tokenize(string inputText)
    {
        // create highlighting tokens
        foreach (KeyWordsRule rule in _keywordRules)
        {
            // Each regex is rebuilt per call and per rule with case ignored, so a rule's own
            // Expression is also matched case-insensitively.
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
            {
                foreach (var wordString in rule.Keywords)
                    if (string.Equals(match.Value, wordString, StringComparison.CurrentCultureIgnoreCase))
                        yield return new Token(match.Index, match.Length, rule);
            }
        }
        foreach (FunctionsRule rule in _functionsRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
            {
                foreach (var fnc in rule.Functions)
                    if (string.Equals(match.Value, fnc, StringComparison.CurrentCultureIgnoreCase))
                        yield return new Token(match.Index, match.Length, rule);
            }
        }
        foreach (FieldRule rule in _fieldRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
            {
                foreach (var fldName in rule.Fields)
                    if (string.Equals(match.Value, fldName, StringComparison.CurrentCultureIgnoreCase))
                        yield return new Token(match.Index, match.Length, rule);
            }
        }
        foreach (NumberRule rule in _numberRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
                yield return new Token(match.Index, match.Length, rule);
        }
        foreach (StringRule rule in _stringRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
                yield return new Token(match.Index, match.Length, rule);
        }
        foreach (RegexRule rule in _regexRules)
        {
            Regex regex = new Regex(rule.Expression, RegexOptions.Compiled | RegexOptions.IgnoreCase);
            var matches = regex.Matches(inputText);

            foreach (Match match in matches)
                yield return new Token(match.Index, match.Length, rule);
        }
    }

    /// <summary>
    /// Gives every FieldRule the same list instance, so later edits to the caller's list are seen
    /// by all of them without another call.
    /// </summary>
    public void UpdateFields(List<string> fields)
    {
        foreach(FieldRule rule in _fieldRules)
            rule.Fields = fields;
    }

    /// <summary>
    /// Same sharing as UpdateFields, applied to the FunctionsRule name lists.
    /// </summary>
    public void UpdateFunctionss(List<string> functions)
    {
        foreach(FunctionsRule rule in _functionsRules)
            rule.Functions = functions;
    }
}

namespace C1.WPF.ExpressionEditor
{
    /// <summary>
    /// One accepted match from Tokenize: where it sits in the input string and which rule's
    /// formatting it carries. Properties are set only through the constructor.
    /// </summary>
    public class Token
    {
        public Token(int startIndex, int length, BaseRule rule)
        {
            this.StartIndex = startIndex;
            this.Length = length;
            this.Rule = rule;
        }

        public BaseRule Rule { get; private set; }
        public int StartIndex { get; private set; }
        public int Length { get; private set; }
    }
}
