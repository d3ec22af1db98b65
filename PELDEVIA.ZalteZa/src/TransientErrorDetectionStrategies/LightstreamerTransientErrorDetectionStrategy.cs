/*
 * Marks the four Lightstreamer exception types as transient, so retry policies repeat the call
 * that failed.
 */
using System;
using System.Collections.Generic;
using Lightstreamer.DotNet.Client;
using Microsoft.Practices.TransientFaultHandling;

namespace PELDEVIA.ZalteZa.TransientErrorDetectionStrategies
{
    /// <summary>
    /// Use this class to retry on Lightstreamer connection exceptions
    /// </summary>
    public class LightstreamerTransientErrorDetectionStrategy : ITransientErrorDetectionStrategy
    {
        private readonly ICollection<Type> transientErrorTypes;

        public LightstreamerTransientErrorDetectionStrategy()
        {
            transientErrorTypes = new System.Collections.ObjectModel.Collection<Type>
                {
                    typeof(SubscrException),
                    typeof(PushConnException),
                    typeof(PushServerException),
                    typeof(PushUserException)
                };
        }

        public bool IsTransient(Exception ex)
        {
            // Matching is by exact runtime type: a subclass of one of these four types, or any
            // other exception, is reported as not transient.
            return transientErrorTypes.Contains(ex.GetType());
        }
    }
}
