// Stand-in for ModulusFE StockChartX, the commercial chart library: the
// bridge through which a line study shows a value text beside its line.
using System;

namespace ModulusFE.Interfaces
{
    public interface IValueBridge<T>
    {
        /// <summary>
        /// The text the chart shows beside the line.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Called once when the bridge is given to a line study, with the types of the values that
        /// NotifyDataChanged will pass.
        /// </summary>
        void AttachDataSupplier(T dataSupplier, Type[] parameterTypes);

        /// <summary>
        /// Called with the line's value each time the line moves.
        /// </summary>
        void NotifyDataChanged(params object[] values);
    }
}
