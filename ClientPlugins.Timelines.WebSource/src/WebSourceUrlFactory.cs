/*
 * Builds the request URL for a timeline range by appending FromTime and ToTime query parameters,
 * each written as text by XmlConvert.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Xml;

namespace ClientPlugins.Timelines.WebSource
{
    public static class WebSourceUrlFactory
    {
        public static string GetTimelineQuery(string timelineUrl, DateTime fromTime, DateTime toTime)
        {
            var queryParameters = new NameValueCollection {
                                                              {"FromTime", XmlConvert.ToString(fromTime, XmlDateTimeSerializationMode.Unspecified)},
                                                              {"ToTime", XmlConvert.ToString(toTime, XmlDateTimeSerializationMode.Unspecified)}
                                                          };
            var builder = new StringBuilder(timelineUrl);
            // A URL that already has a query gets the parameters added after &, any other after ?;
            // new Uri needs an absolute URL and throws UriFormatException for a relative one.
            builder.AppendFormat(string.IsNullOrEmpty(new Uri(timelineUrl).Query) ? "?{0}" : "&{0}", 
                string.Join("&", queryParameters.AllKeys.Select(k => string.Format("{0}={1}", k, queryParameters[k])).ToArray()));
            return builder.ToString();
        }
    }
}
