/*
 * Reports each error result to Application Insights as an event, with the context's text and view
 * level attached as properties. It then writes the same text to the logger.
 */
using AldeNo;
using Core;
using JetBrains.Annotations;
using Fenberia.Data.Models.NPData;
using Fenberia.Infrastructure;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElneRex.Services
{
    public class AnalyticsErrorHandler : ErrorHandlerBase
    {
        private readonly IAppInsights _appInsights;
        public AnalyticsErrorHandler([NotNull]IAppInsights appInsights)
        {
            _appInsights = appInsights ?? throw new ArgumentNullException("appInsights");
        }

        public override Task Handle(ErrorResultContext context)
        {
            try
            {
                // The context's string form serves as both the event name and the error_str
                // property.
                var evt = new AnalyticsEvent(context.ToString());
                var properties = new Dictionary<string, string>();
                properties.Add("error_str", context.ToString());
                properties.Add("error_level", context.ErrorViewLevel.ToString());
                _appInsights.TrackEvent(evt, properties);
                Logger.Instance.Error(context.ToString());
            }
            catch (Exception)
            {
            }

            // Exceptions from tracking or logging are swallowed in the catch above, and the
            // returned task is already completed.
            return Task.CompletedTask;
        }
    }
}
