/*
 * Shares one data provider and repository per option instance among any number of requesters,
 * tracking who uses each in a map from provider to requester list. Bind moves a requester onto the
 * trade box's option instance, reusing a provider already serving it or creating one through the
 * factory and queuing its start. When the last requester leaves, or UnBind is called, the provider
 * is dropped from the map and its stop task is queued under its option instance. Bind throws
 * unless it runs on the application's dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CA.Framework.Trading;
using SyriNex.BusinessLogic.DataFlow.DataProvider;
using SyriNex.BusinessLogic.DataFlow.Factory;
using SyriNex.BusinessLogic.DataFlow.Repository;
using Model;

namespace SyriNex.BusinessLogic.DataFlow
{
    public class ProviderBinder<T>
        where T : class
    {
        private readonly IDataFactory<T> factory;
        private readonly OptionInstanceTasksQueue tasksQueue;

        public ProviderBinder(IDataFactory<T> dataFactory)
            : this(dataFactory, new OptionInstanceTasksQueue())
        {
        }

        /// <summary>
        /// Lookups by option instance scan this map; FirstOrDefault yields a pair with a null Value
        /// when nothing matches, which is what the null checks below test.
        /// </summary>
        private readonly IDictionary<IOIDependendDataProvider<T>, List<object>> providerUsages = new Dictionary<IOIDependendDataProvider<T>, List<object>>();

        public ProviderBinder(IDataFactory<T> dataFactory,
            OptionInstanceTasksQueue queue)
        {
            factory = dataFactory;
            tasksQueue = queue;
        }

        public IObservableRepository<T> Bind(object requester, TradeBoxBasic tradeBox)
        {
            EnsureDispatcherThread();
            
            // A requester binding again to the instance it already uses is a reload and does not
            // go through the leave-then-join path below.
            if (IsReloading(requester, tradeBox.OptionInstanceID))
            {
                return ReloadRepository(requester, tradeBox);
            }
            else
            {
                // Leaving the previous instance first may queue that provider's stop before the
                // new instance's start, when this requester was its last user.
                RemoveRequesterUsage(requester);
                
                return BindExistingRepository(requester, tradeBox.OptionInstanceID) ??
                       BindNewRepository(requester, tradeBox);
            }
        }

        public void UnBind(int optionInstanceId)
        {
            // Drops the instance's provider however many requesters still use it, then queues its
            // stop; an unknown instance does nothing.
            var provider = providerUsages.FirstOrDefault(x => x.Key.OptionInstanceId == optionInstanceId);

            if (provider.Value == null)
                return;

            provider.Key.Repository.OnInitialized -= RepositoryOnInitialized;
            providerUsages.Remove(provider);
            tasksQueue.EnqueueTask(provider.Key.OptionInstanceId, provider.Key.GetStopAsync());
        }

        private bool IsReloading(object requester, int optionInstanceId)
        {
            var provider = providerUsages.FirstOrDefault(x => x.Key.OptionInstanceId == optionInstanceId);
            
            return provider.Value != null && provider.Value.Contains(requester);
        }

        private IObservableRepository<T> ReloadRepository(object requester, TradeBoxBasic tradeBox)
        {
            var provider = providerUsages.First(x => x.Key.OptionInstanceId == tradeBox.OptionInstanceID);

            // With other users attached the shared repository is returned unchanged; a sole user
            // gets its provider stopped and a fresh provider and repository started, so the data
            // is fetched again.
            if (provider.Value.Count > 1)
            {
                return provider.Key.Repository;
            }
            else
            {
                RemoveRequesterUsage(requester);
                return BindNewRepository(requester, tradeBox);
            }
        }

        private IObservableRepository<T> BindNewRepository(object requester, TradeBoxBasic tradeBox)
        {
            var repo = factory.CreateRepository(tradeBox.OptionInstanceID);
            // The handler is attached before the provider is created and its start queued, so the
            // repository's first initialization report reaches RepositoryOnInitialized.
            repo.OnInitialized += RepositoryOnInitialized;
            var provider = factory.CreateProvider(tradeBox, repo);

            providerUsages.Add(provider, new List<object>{requester});
            // Start tasks are queued under the option instance, the same key used for stop tasks.
            tasksQueue.EnqueueTask(tradeBox.OptionInstanceID, provider.GetStartAsync());

            return repo;
        }

        private IObservableRepository<T> BindExistingRepository(object requester, int optionInstanceId)
        {
            var provider = providerUsages.FirstOrDefault(x => x.Key.OptionInstanceId == optionInstanceId);

            if (provider.Value != null)
            {
                provider.Value.Add(requester);

                return provider.Key.Repository;
            }

            return null;
        }

        /// <summary>
        /// Listens once per repository; on failure the provider leaves the map without a queued
        /// stop, so the next Bind for that instance builds a new provider instead of sharing the
        /// failed one.
        /// </summary>
        private void RepositoryOnInitialized(object source, bool success)
        {
            ((IObservableRepository<T>)source).OnInitialized -= RepositoryOnInitialized;

            if (!success)
            {
                var prov = providerUsages.FirstOrDefault(x => (object) x.Key.Repository == source);
                
                if (prov.Key != null)
                {
                    providerUsages.Remove(prov);
                }
            }
        }

        private void RemoveRequesterUsage(object requester)
        {
            // Requesters are matched with List.Contains equality; one not bound anywhere is
            // ignored.
            var provider = providerUsages.FirstOrDefault(x => x.Value.Contains(requester));

            if (provider.Value == null)
                return;

            provider.Value.Remove(requester);

            // The last user leaving unhooks the initialization handler, removes the provider and
            // queues its stop.
            if (provider.Value.Count == 0)
            {
                provider.Key.Repository.OnInitialized -= RepositoryOnInitialized;
                providerUsages.Remove(provider);
                tasksQueue.EnqueueTask(provider.Key.OptionInstanceId, provider.Key.GetStopAsync());
            }
        }

        private void EnsureDispatcherThread()
        {
            // VerifyAccess throws InvalidOperationException on any other thread.
            Application.Current.Dispatcher.VerifyAccess();
        }
    }
}
