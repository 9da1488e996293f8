/*
 * A calendar timeline that keeps its colour, access token, token cache data, expiry text and
 * calendar id in the base Properties dictionary. Each value is stored under a key equal to its
 * property name and read back through GetPropertyValueOrDefault.
 */
using Oblatix.CyveTor.Plugins.Timelines;
using System;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
	public class ExchangeCalendarTimeline : Timeline
	{ 
		public int Color 
		{
			get { return GetPropertyValueOrDefault<int>("Color"); }
			set { Properties["Color"] = value; }
		}


        /// <summary>
        /// If this token is null and the Password and Username properties are not both present, the
        /// importer throws instead of loading.
        /// </summary>
        public string AccessToken
        {
            get { return GetPropertyValueOrDefault<string>("AccessToken"); }
            set { Properties["AccessToken"] = value; }
        }

         public int[] SerializedTokenCache
        {
            get { return GetPropertyValueOrDefault<int[]>("SerializedTokenCache"); }
            set { Properties["SerializedTokenCache"] = value; }
        }

        public string ValidUntilUtc
        {
            get { return GetPropertyValueOrDefault<string>("ValidUntilUtc"); }
            set { Properties["ValidUntilUtc"] = value; }
        }

        public string SerializedTokenCacheFormat
        {
            get { return GetPropertyValueOrDefault<string>("SerializedTokenCacheFormat"); }
            set { Properties["SerializedTokenCacheFormat"] = value; }
        }

        public string ExchangeCalendarId
        {
            get { return GetPropertyValueOrDefault<string>("ExchangeCalendarId"); }
            set { Properties["ExchangeCalendarId"] = value; }
        }

        public ExchangeCalendarTimeline(TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName)
            : base(timelineType, typeName, genericTypeName, getDefaultDisplayName)
        {
        }
	}
}
