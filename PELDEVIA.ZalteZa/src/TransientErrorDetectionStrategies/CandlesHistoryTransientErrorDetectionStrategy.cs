/*
 * Classifies exceptions as transient for retry policies by their exact runtime type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.TransientFaultHandling;

namespace PELDEVIA.ZalteZa.TransientErrorDetectionStrategies
{
    /// <summary>
    /// Use this class to retry on candles history exceptions
    /// </summary>
    public class CandlesHistoryTransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        private readonly ICollection<Type> transientErrorTypes;

        public CandlesHistoryTransientErrorDetectionStrategy()
        {
            transientErrorTypes = new System.Collections.ObjectModel.Collection<Type> { typeof(Exception) };
        }

        public bool IsTransient(Exception ex)
        {
            // GetType compares exact types, so only a plain Exception counts; subclasses such as
            // InvalidOperationException do not.
            return transientErrorTypes.Contains(ex.GetType());
        }
    }
}
