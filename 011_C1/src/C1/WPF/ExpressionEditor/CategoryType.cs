using System;

namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Specifies what category, type.
	/// </summary>
	public enum CategoryType
	{
		/// <summary>
		/// No type.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Field type.
		/// </summary>
		Field = 0x02,
		/// <summary>
		/// Constant type.
		/// </summary>
		Constant = 0x04,
		/// <summary>
		/// Operator type.
		/// </summary>
		Operator = 0x08,
		/// <summary>
		/// Aggregate function type.
		/// </summary>
		AggregateFuncs = 0x10,
		/// <summary>
		/// Text function type.
		/// </summary>
		TextFuncs = 0x20,
		/// <summary>
		/// Date and time function type.
		/// </summary>
		DateTimeFuncs = 0x40,
		/// <summary>
		/// Logical function type.
		/// </summary>
		LogicalFuncs = 0x80,
		/// <summary>
		/// Math function type. 
		/// </summary>
		MathFuncs = 0x100,
		/// <summary>
		/// Convert function type.
		/// </summary>
		ConvertFuncs = 0x200,
		/// <summary>
		/// All item types.
		/// </summary>
		Functions = Field | Constant | Operator | AggregateFuncs | TextFuncs | DateTimeFuncs | LogicalFuncs | MathFuncs | ConvertFuncs
	}
}
