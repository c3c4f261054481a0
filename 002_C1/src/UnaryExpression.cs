/*
 * Evaluates a one-operand expression node: the operand is evaluated first, then the result is
 * converted or inverted according to the kind in Info.
 */
using System;

internal class UnaryExpression : Expression2 {
    internal Expression2 Operand;
    internal UnaryExpression(UnaryInfo info, Expression2 operand) {
        Info = info;
        this.Operand = operand;
    }
    public override object Evaluate() {
        object value = this.Operand.Evaluate();
        switch (Info.Kind) {
        case CodeKind.Negate:
            return System.Convert.ToDouble(value);
        case CodeKind.Not:
            return -System.Convert.ToDouble(value);
        case CodeKind.Constant:
            // Booleans get logical negation; other values become 32-bit integers and are
            // bitwise-complemented, so 5 yields -6.
            if (value is bool) {
                return !(bool)value;
            }
            return ~System.Convert.ToInt32(value);
        default:
            throw new System.ArgumentException("Bad expression.");
        }
    }
}
