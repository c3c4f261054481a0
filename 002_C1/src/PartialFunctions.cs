/*
 * Holds shared, ready-made function objects for common lambdas: always-true and always-zero binary
 * functions, a no-op action, a zero function, identity, and selectors returning the first or
 * second of two arguments. Each is a static field of a generic class, so one object exists per
 * type-argument combination, built at type initialization. The properties hand out either the
 * Expression of that object or the delegate from its AsDelegate.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

internal static class SelectorFactory<T, TValue> {
    public static BinaryFunction<T, TValue, bool> AlwaysTrue = new BinaryFunction<T, TValue, bool>((x, y) => true);
    public static BinaryFunction<T, TValue, int> AlwaysZero = new BinaryFunction<T, TValue, int>((x, y) => 0);
}

internal static class NoOpAction<T> {
    public static Action<T> NoOpAction2 = _ => { };
    public static Function<T, int> ZeroFunction = new Function<T, int>(_ => 0);
}

internal class IdentitySelector<T> {
    /// <summary>
    /// Both properties read the same Instance, so the delegate and the expression describe one
    /// lambda.
    /// </summary>
    public static Func<T, T> Identity {
        get { return Instance.AsDelegate(); }
    }

    public static Expression<Func<T, T>> IdentityExpression {
        get { return Instance.Expression; }
    }

    public readonly static Function<T, T> Instance = new Function<T, T>((x => x));
}

/// <summary>
/// The selectors of the first and of the second argument, as lambdas.
/// </summary>
internal static class SelectorLambdas<T, TOther> {
    public static LambdaExpression FirstLambda {
        get { return SelectorFunctions<T, TOther>.FirstFunction.Expression; }
    }

    public static LambdaExpression SecondLambda {
        get { return SelectorFunctions<T, TOther>.SecondFunction.Expression; }
    }
}

/// <summary>
/// Runs the building step of a view's description.
/// </summary>
internal static class ViewBuildStep {
    /// <summary>
    /// Invokes build directly on the calling thread; anything it throws propagates to the caller.
    /// </summary>
    public static void Run(Action build) {
        build();
    }
}

internal class SelectorFunctions<T, TOther> {
    public static Func<T, TOther, T> FirstSelector {
        get { return FirstFunction.AsDelegate(); }
    }

    public static Expression<Func<T, TOther, T>> FirstSelectorExpression {
        get { return FirstFunction.Expression; }
    }

    public static Func<T, TOther, TOther> SecondSelector {
        get { return SecondFunction.AsDelegate(); }
    }

    public static Expression<Func<T, TOther, TOther>> SecondSelectorExpression {
        get { return SecondFunction.Expression; }
    }

    /// <summary>
    /// FirstFunction returns x and SecondFunction returns y; every other property here and in
    /// SelectorLambdas reads one of these two fields.
    /// </summary>
    public readonly static BinaryFunction<T, TOther, T> FirstFunction = new BinaryFunction<T, TOther, T>((x, y) => x);

    public readonly static BinaryFunction<T, TOther, TOther> SecondFunction = new BinaryFunction<T, TOther, TOther>((x, y) => y);
}
