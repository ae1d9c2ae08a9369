// Stand-in for CalcEngine (outside library): evaluation hands on to NCalc (NCalcSync).
using System;

namespace CalcEngine
{
    public class CalcEngine
    {
        /// <summary>Evaluates a formula; throws on a bad expression.</summary>
        public object Evaluate(string expression)
        {
            var parsed = new NCalc.Expression(expression);
            object result = parsed.Evaluate();
            if (parsed.HasErrors())
            {
                throw new ArgumentException(parsed.Error?.Message ?? "Bad expression: " + expression);
            }

            return result;
        }
    }
}
