// Stand-in for the pivot engine's aggregate accumulator (C1.Olap.ValueStatistics): collects weighted values and
// gives each Subtotal over them.
using System;

namespace C1.Olap
{
    /// <summary>
    /// Accumulates values and computes the aggregates of <see cref="Subtotal"/>.
    /// </summary>
    public class ValueStatistics
    {
        double _count, _sum, _sum2, _min = double.NaN, _max = double.NaN, _first = double.NaN, _last = double.NaN;

        /// <summary>
        /// Adds a value with a weight (1 for plain values).
        /// </summary>
        public void AddValue(double value, double weight)
        {
            if (double.IsNaN(value))
                return;
            if (_count == 0)
                _first = _min = _max = value;
            _count += weight;
            _sum += value * weight;
            _sum2 += value * value * weight;
            _min = Math.Min(_min, value);
            _max = Math.Max(_max, value);
            _last = value;
        }

        /// <summary>
        /// Gets the aggregate of the values added so far.
        /// </summary>
        public double GetValue(Subtotal subtotal)
        {
            switch (subtotal)
            {
                case Subtotal.Count: return _count;
                case Subtotal.Sum: return _sum;
                case Subtotal.Average: return _count == 0 ? double.NaN : _sum / _count;
                case Subtotal.Max: return _max;
                case Subtotal.Min: return _min;
                case Subtotal.First: return _first;
                case Subtotal.Last: return _last;
                case Subtotal.VarP: return _count == 0 ? double.NaN : _sum2 / _count - Math.Pow(_sum / _count, 2);
                case Subtotal.Var: return _count <= 1 ? double.NaN : (_sum2 - _sum * _sum / _count) / (_count - 1);
                case Subtotal.StdP: return Math.Sqrt(GetValue(Subtotal.VarP));
                case Subtotal.Std: return Math.Sqrt(GetValue(Subtotal.Var));
            }
            return double.NaN;
        }
    }
}
