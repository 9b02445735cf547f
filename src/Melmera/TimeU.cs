/*
 * Gets the current time from the DATE header of web responses. GetServerTime starts a coroutine
 * through CoroutineHelper, which requests each URL in order and stops at the first DATE header
 * that parses. The callback then gets a ServerTimeResponse; when no URL yields a parsable date, it
 * reports failure with the local time.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Melmera
{
    // Bank of useful static methods associated with Time
    public sealed class TimeU
    {
        public const string googleURL = "https://www.google.com";
        public const string baiduURL = "http://www.baidu.com";

        public const string PP_LASTDATE_KEY = "PP_LastDate";
        public const string PP_LASTTODAY_KEY = "PP_LastToday";

        public static void GetServerTime(Action<ServerTimeResponse> callback, params string[] url)
        {
            CoroutineHelper.StartCoroutine(GetServerTimeEnum(callback, url), "getServerTime", true);
        }

        static IEnumerator GetServerTimeEnum(Action<ServerTimeResponse> callback, params string[] url)
        {
            bool success = false;
            DateTime? date = null;

            // With no URLs the loop is skipped, and the callback gets a failed response.
            int len = url.Length;
            for (int i = 0; i < len; i++)
            {
                // Each request is disposed after its headers are read, including when the break
                // leaves early.
                using (WWW _www = new WWW(url[i]))
                {
                    yield return _www;

                    if (DebugU.enabled)
                    {
                        string header = "SERVER TIME HEADERS[" + _www.url + "]:\n";

                        for (int j = 0; j < _www.responseHeaders.Count; j++)
                            header += (j + 1).ToString("D2") + "[  {" + _www.responseHeaders.Keys.ElementAt(j) + "}: " + "\"" + _www.responseHeaders.Values.ElementAt(j) + "\"" + "  ]\n";

                        Debug.Log(header);
                    }

                    if (_www.responseHeaders.ContainsKey("DATE"))
                    {
                        string dateString = _www.responseHeaders["DATE"];

                        // For a response from googleURL, the value keeps only its first two
                        // comma-separated parts, so "a,b,c" becomes "a,b".
                        if (_www.url.Equals(googleURL))
                        {
                            string[] parts = dateString.Split(',');

                            if (parts.Length > 2)
                                dateString = parts[0] + "," + parts[1];
                        }

                        if (!String.IsNullOrEmpty(dateString))
                        {
                            Debug.Log(dateString);
                            Debug.Log("");

                            DateTime parsedDate;
                            // A failed parse leaves success false and the loop moves on to the
                            // next URL; the first successful parse ends the loop.
                            success = DateTime.TryParse(dateString, out parsedDate);

                            if (success)
                            {
                                date = parsedDate;
                                break;
                            }

                            if (DebugU.enabled)
                                Debug.LogWarning("GetServerTime: DATE header string was malformed " + _www.url + "[" + dateString + "]; ");
                        }

                    }
                    else if (DebugU.enabled)
                    {
                        Debug.LogWarning("GetServerTime: " + _www.url + " \"DATE\" header was not found;");
                    }
                }
            }

            // A null callback is allowed. The date is passed only on success, so a failed response
            // carries the local time.
            if (callback != null)
                callback(new ServerTimeResponse(success, success ? date : null));
        }
    }
}
