/*
 * Keeps an application clock aligned with server time. The constructor fetches the server time
 * once over HTTP, keeps its offset from the local clock, and starts a one-second timer. On each
 * tick the timer adds that offset to local time and writes the result to the shared settings and
 * to the app model. Each strike update from the client updater replaces the offset with one taken
 * from the strike's time point. If the server can't be reached after retries, the static
 * MaintenanceMode event is raised. A later success while in maintenance switches the app back to
 * normal mode.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using General.Common;
using CA.Framework.Trading;
using EventAggregator;
using EventAggregator.Events;
using Model;
using Model.Responses;
using SyriNex.Models;
using SyriNex.Properties;
using Timer = System.Threading.Timer;

namespace SyriNex.BusinessLogic
{
   public class TimeSyncronizer
   {
      public static event EventHandler MaintenanceMode;

      private static void StartMaintenanceMode()
      {
         var handler = MaintenanceMode;
         if (handler != null)
            handler(null, EventArgs.Empty);
      }

      private const int AttemptsOfRequests = 5;

      /// <summary>
      /// Counts consecutive failed requests across recursive retries and is reset to zero only
      /// after a successful response.
      /// </summary>
      private int requestCounter;
      private TimeSpan diffFromServerTime;
      private readonly AppModel appModel;
      private readonly Timer timer;
      private TimeSpan currentDiff = TimeSpan.FromMilliseconds(0);

      public TimeSyncronizer(AppModel appModel, IClientUpdaterProviderServices clientUpdaterProvider)
      {
         MaintenanceMode += AppController.StartMaintenanceMode;

         this.appModel = appModel;

         long responseOffset;
         var serverTime = GetTimeFromServer(ApplicationContext.Current.Settings.CurrentTimeUrl, out responseOffset);
         if (serverTime != null)
         {
            diffFromServerTime = serverTime.Value - DateTime.Now;
            ApplicationContext.Current.Settings.CurrentTime = serverTime ?? DateTime.Now;
         }

         // Only the millisecond part of the gap is used, so the first tick lands within a second;
         // a gap of -1.3 s has Milliseconds -300, giving a 700 ms delay. When the server gave no
         // answer, the gap is measured against whatever CurrentTime already held.
         var timerInterval = (DateTime.Now - ApplicationContext.Current.Settings.CurrentTime).Milliseconds;
         timerInterval = timerInterval >= 0 ? timerInterval : 1000 + timerInterval;

         timer = new Timer(Callback, null, timerInterval, 1000);

         clientUpdaterProvider.UpdateOptionInstanceEvent += ClientUpdaterProviderOnUpdateOptionInstanceEvent;
      }

      private void Callback(object state)
      {
         // The offset is copied once per tick, so the realignment and the published time in this
         // tick use the same value even if a strike update replaces it meanwhile.
         currentDiff = diffFromServerTime;

         // With a frequency of 10, realignment happens on ticks at local seconds 0, 10, 20 and so
         // on; other ticks keep their current phase.
         if (DateTime.Now.Second % ApplicationContext.Current.Settings.ClockSynchronizationFrequency == 0)
         {
            Log.DefaultLogger.Warn(String.Format("ClockTimerOnTick sync:{0}", diffFromServerTime));
            // The delay runs from now to the next second boundary of server time.
            var interval = 1000 - DateTime.Now.Add(currentDiff).Millisecond;
            // With server time at 12:00:05.250 the next tick comes after 750 ms, near
            // 12:00:06.000, and then every second from there.
            timer.Change(interval, 1000);
         }

         ApplicationContext.Current.Settings.CurrentTime = DateTime.Now.Add(currentDiff);
         appModel.CurrentTime = ApplicationContext.Current.Settings.CurrentTime.ToString("HH:mm:ss");
         Log.DefaultLogger.Warn(appModel.CurrentTime);
      }

      private void ClientUpdaterProviderOnUpdateOptionInstanceEvent(int optionInstanceId, Strike strike, EAction action)
      {
         if (action == EAction.Update)
         {
            // Strike TimePoint is read as DateTime ticks, and each updated strike resets the
            // offset to the server.
            var serverTime = new DateTime(strike.TimePoint);
            diffFromServerTime = serverTime - DateTime.Now;
         }
      }

      /// <summary>
      /// Returns the server time, or null once retries are exhausted; responseOffset receives half
      /// the elapsed request time as an estimate of one-way latency.
      /// </summary>
      public DateTime? GetTimeFromServer(string serverUrl, out long responseOffset)
      {
         responseOffset = 0;

         var stopWatch = new Stopwatch();
         stopWatch.Start();

         DateTime? result;

         try
         {
            using (var client = new HttpClient())
            {
               var responseContent = client.GetStringAsync(serverUrl).Result;
               // The body is read as milliseconds since 1970-01-01, so "1000" becomes 1970-01-01
               // 00:00:01. A body that isn't a whole number makes long.Parse throw, which is
               // handled like a network failure.
               result = FromMilliseconds(long.Parse(responseContent));
               if (ApplicationContext.Current.Settings.MaintenanceMode == Model.MaintenanceMode.InMaintenance)
                  AppController.StartNormalMode();
            }
         }
         catch (Exception e)
         {
            if (e.InnerException != null) Log.DefaultLogger.LogError(ToString() + ": " + e.InnerException.Message);

            // Each failure waits 100 ms and calls itself again; starting from a counter of 0 this
            // makes at most six attempts before giving up.
            if(requestCounter<AttemptsOfRequests)
            {
               requestCounter++;
               System.Threading.Thread.Sleep(100);
               return GetTimeFromServer(serverUrl, out responseOffset);
            }
            else
            {
               // The event is raised only when the app is in Normal mode, so further failures
               // during maintenance don't raise it again.
               if (ApplicationContext.Current.Settings.MaintenanceMode == Model.MaintenanceMode.Normal)
               {
                  StartMaintenanceMode();
               }
               return null;
            }
         }

         stopWatch.Stop();
         responseOffset = stopWatch.ElapsedMilliseconds >> 1;
         requestCounter = 0;

         // In ServerTimePlusLocalTimeZone mode the parsed value, which has no Kind, is treated as
         // UTC and converted to local time; otherwise it is returned as parsed.
         return ApplicationContext.Current.Settings.CurrentTimeMode == CurrentTimeMode.ServerTimePlusLocalTimeZone
            ? TimeZone.CurrentTimeZone.ToLocalTime(result.Value)
            : result;
      }

      private static DateTime FromMilliseconds(long milliSeconds)
      {
         var dtDateTime = new DateTime(1970, 1, 1);
         var timeSpan = TimeSpan.FromMilliseconds(milliSeconds);
         return dtDateTime.Add(timeSpan);
      }
   }
}
