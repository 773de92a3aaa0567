/*
 * Builds installer analytics events, posts them over HTTP and reports whether the server confirmed
 * them. Each public entry point first checks IsAnalyticsDisabled. GetAnalyticsData then fills a
 * string dictionary from ApplicationHelper and HardwareHelper, and SendEventToServer picks the URL
 * for the event. BuildRequestData turns the dictionary into a signed form body, or a JSON body for
 * CidUpdate, and GetServerResult posts it and maps the outcome to a SerialValidationResultEnum.
 * Every request carries the same Session-Id header, computed once when the class is first used,
 * and a disabled event reports true without any network call.
 */
using Installer.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.IO;

namespace Installer.Helpers
{
    public static class AnalyticsHelper
    {
        /// <summary>
        /// Computed once, on first use of the class, from the user hardware id and the current Unix
        /// time, so every request in one process run shares one Session-Id value.
        /// </summary>
        private static readonly string _sessionToken = GetSessionToken();
        /// <summary>
        /// Appended after all field values before hashing, so the md5 field depends on this key;
        /// the key itself is never sent.
        /// </summary>
        private const string _md5HashKey = "ANALYTICS_HASH_KEY_PLACEHOLDER";

        /// <summary>
        /// Works like the plain SendEvent but also serializes additionalInfo to JSON and adds it
        /// under the appData key, so for form bodies that JSON string is part of the md5 signature
        /// too. Returns true without sending when the event is disabled.
        /// </summary>
        internal static async Task<bool> SendEvent(AnalyticsEventsEnum analyticsEvent, Dictionary<string, string> additionalInfo)
        {
            if (IsAnalyticsDisabled(analyticsEvent))
                return true;
            Dictionary<string, string> data = GetAnalyticsData(analyticsEvent);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            string additionalInfoJson = serializer.Serialize(additionalInfo);
            // Add throws on a duplicate key; none of the dictionaries built by GetAnalyticsData or
            // GetAnalyticsDataHardware contain appData.
            data.Add("appData", additionalInfoJson);
            return await SendEventToServer(analyticsEvent, data);
        }

        /// <summary>
        /// Posts to the EmailEvent URL. EmailEntered is exempt from the analytics-disabled setting,
        /// so it is sent even when tracking is off; an empty email makes GetAnalyticsData fall back
        /// to the generic field set with an empty Action.
        /// </summary>
        internal static async Task<bool> SendEmailEnteredEvent(string email)
        {
            var analyticsEvent = AnalyticsEventsEnum.EmailEntered;
            if (IsAnalyticsDisabled(analyticsEvent))
                return true;
            var data = GetAnalyticsData(analyticsEvent, email);
            return await SendEventToServer(analyticsEvent, data);
        }

        internal static async Task<bool> SendEvent(AnalyticsEventsEnum analyticsEvent)
        {
            if (IsAnalyticsDisabled(analyticsEvent))
                return true;
            var data = GetAnalyticsData(analyticsEvent);
            return await SendEventToServer(analyticsEvent, data);
        }

        /// <summary>
        /// Returns true only when the reply parses as SuccessfullyValidated; connection failures
        /// and unrecognised replies give false. CidUpdate is the only event posted as JSON.
        /// </summary>
        private static async Task<bool> SendEventToServer(AnalyticsEventsEnum analyticsEvent, Dictionary<string, string> data)
        {
            var isCidUpdateEvent = analyticsEvent == AnalyticsEventsEnum.CidUpdate;
            var url = GetUrl(analyticsEvent);
            var requestData = BuildRequestData(data, isCidUpdateEvent);
            var isNeedReturnDataToSourceContext = IsNeedReturnValueToSourceContext(analyticsEvent);
            // ConfigureAwait(true) for the started events and Hardware resumes on the caller's
            // captured context, such as the UI thread; all other events may resume on a
            // thread-pool thread.
            var response = await GetServerResult(url, requestData, isCidUpdateEvent).ConfigureAwait(isNeedReturnDataToSourceContext);
            return response == SerialValidationResultEnum.SuccessfullyValidated;
        }

        /// <summary>
        /// Hardware, CidUpdate and EmailEntered have their own endpoints; every other event,
        /// including the tracking switches, goes to StatisticsEvents.
        /// </summary>
        private static string GetUrl(AnalyticsEventsEnum analyticsEvent)
        {
            switch (analyticsEvent)
            {
                case AnalyticsEventsEnum.Hardware:
                    return UrlHelper.Urls.Analytics.HardwareEvents;
                case AnalyticsEventsEnum.CidUpdate:
                    return UrlHelper.Urls.Analytics.InstallerEvents;
                case AnalyticsEventsEnum.EmailEntered:
                    return UrlHelper.Urls.Analytics.EmailEvent;
                default:
                    return UrlHelper.Urls.Analytics.StatisticsEvents;
            }
        }

        /// <summary>
        /// None is always treated as disabled. When the install config disables analytics,
        /// everything except SwitchTrackingOn, SwitchTrackingOff and EmailEntered is suppressed, so
        /// turning tracking off can still be reported.
        /// </summary>
        private static bool IsAnalyticsDisabled(AnalyticsEventsEnum analyticsEvent)
        {
            return (ApplicationHelper.InstallConfig.AnalyticsDisabled
                && analyticsEvent != AnalyticsEventsEnum.SwitchTrackingOn
                && analyticsEvent != AnalyticsEventsEnum.SwitchTrackingOff
                && analyticsEvent != AnalyticsEventsEnum.EmailEntered)
                || analyticsEvent == AnalyticsEventsEnum.None;
        }

        private static bool IsNeedReturnValueToSourceContext(AnalyticsEventsEnum analyticsEvent)
        {
            return analyticsEvent == AnalyticsEventsEnum.InstallerStarted ||
                analyticsEvent == AnalyticsEventsEnum.InstallStarted ||
                analyticsEvent == AnalyticsEventsEnum.UpdateStarted ||
                analyticsEvent == AnalyticsEventsEnum.RepairStarted ||
                analyticsEvent == AnalyticsEventsEnum.UninstallStarted ||
                analyticsEvent == AnalyticsEventsEnum.Hardware;
        }

        /// <summary>
        /// Hardware events take a separate field set. By default Category is Installation and
        /// Action and Label are empty; the tracking switches become Analytics/Tracking with Label
        /// On or Off, and the switch overrides Action per event. For example,
        /// EmailSubscriptionChecked yields Category Subscription and Action Subscribed. Events not
        /// in the switch, such as CidUpdate, keep an empty Action.
        /// </summary>
        private static Dictionary<string, string> GetAnalyticsData(AnalyticsEventsEnum analyticsEvent, string email = "")
        {
            if (analyticsEvent == AnalyticsEventsEnum.Hardware)
                return GetAnalyticsDataHardware();
            var userHid = HardwareHelper.GetUserHID();
            // UTC time as fourteen digits, from the year down to the seconds, with no separators.
            var date = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            var cid = ApplicationHelper.Data.ClientId;
            var installerCid = ApplicationHelper.Data.InstallerClientId;
            var category = "Installer";
            var categoryData = analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOn ||
                analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOff ? "Analytics" : "Installation";
            var action = analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOn || analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOff ?
                "Tracking" : string.Empty;
            var actionLabel = analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOff ? "Off" : analyticsEvent == AnalyticsEventsEnum.SwitchTrackingOn ? "On" : string.Empty;
            switch (analyticsEvent)
            {
                case AnalyticsEventsEnum.LicenseAccepted:
                    action = "License accepted";
                    break;
                case AnalyticsEventsEnum.InstallerStarted:
                    action = "Installer started";
                    break;
                case AnalyticsEventsEnum.InstallStarted:
                    action = "Install start";
                    break;
                case AnalyticsEventsEnum.UpdateStarted:
                    action = "Update start";
                    break;
                case AnalyticsEventsEnum.UninstallStarted:
                    action = "Uninstall start";
                    break;
                case AnalyticsEventsEnum.RepairStarted:
                    action = "Repair start";
                    break;
                case AnalyticsEventsEnum.InstalSuccess:
                    action = "Install finished successfully";
                    break;
                case AnalyticsEventsEnum.UpdateSuccess:
                    action = "Update finished successfully";
                    break;
                case AnalyticsEventsEnum.RepairSuccess:
                    action = "Repair finished successfully";
                    break;
                case AnalyticsEventsEnum.UninstallSuccess:
                    action = "Uninstall finished successfully";
                    break;
                case AnalyticsEventsEnum.InstalledAppLaunched:
                    action = "App Launched";
                    break;
                case AnalyticsEventsEnum.InstallationCanceled:
                    action = "Installation canceled";
                    break;
                case AnalyticsEventsEnum.FatalError:
                    action = "Fatal Error";
                    break;
                case AnalyticsEventsEnum.EmailSubscriptionChecked:
                    categoryData = "Subscription";
                    action = "Subscribed";
                    break;
                case AnalyticsEventsEnum.EmailSubscriptionUnChecked:
                    categoryData = "Subscription";
                    action = "Unsubscribed";
                    break;
            }
            var version = ApplicationHelper.Data.InstallerVersion.ToString();
            var bundleId = GetBundleId();
            Dictionary<string, string> data;
            // CidUpdate pairs the client id stored in the app data folder (Old_CID) with the one
            // embedded in this installer (New_CID), and is later sent as JSON rather than as a
            // signed form.
            if (analyticsEvent == AnalyticsEventsEnum.CidUpdate)
            {
                data = new Dictionary<string, string>
                {
                    {"Old_CID", cid},
                    {"New_CID", installerCid},
                    {"bundle_id", bundleId},
                    {"UID", userHid}
                };
            }
            else if (analyticsEvent == AnalyticsEventsEnum.EmailEntered && !string.IsNullOrEmpty(email))
            {
                data = new Dictionary<string, string>
                {
                    {"UID", userHid},
                    {"Date", date},
                    {"CID", cid},
                    {"Email", email},
                    {"Version", version},
                    {"Bundle_id", bundleId}
                };
            }
            else
            {
                data = new Dictionary<string, string>
                {
                    {"UID", userHid},
                    {"Date", date},
                    {"CID", cid},
                    {"Screen", category},
                    {"Category", categoryData},
                    {"Action", action},
                    {"Label", actionLabel},
                    {"Version", version},
                    {"Bundle_id", bundleId}
                };
            }
            return data;
        }

        /// <summary>
        /// Collects descriptive hardware fields as strings; the UI culture name, for example en-US,
        /// becomes Locale. No Date or Version fields are included.
        /// </summary>
        private static Dictionary<string, string> GetAnalyticsDataHardware()
        {
            var userHid = HardwareHelper.GetUserHID();
            var cid = ApplicationHelper.Data.ClientId;
            var osVersion = HardwareHelper.GetWindowsVersion();
            var deviceModel = HardwareHelper.GetDeviceModel();
            var processors = HardwareHelper.GetProcessorsNames();
            var ram = HardwareHelper.GetRam();
            var videos = HardwareHelper.GetVideos();
            var currentResolution = HardwareHelper.GetCurrentResolution();
            var allResolutions = HardwareHelper.GetAllResolutions();
            var locale = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;

            return new Dictionary<string, string>
            {
                    {"UID", userHid},
                    {"CID", cid},
                    {"OsVersion", osVersion},
                    {"DeviceModel", deviceModel},
                    {"Processors", processors},
                    {"RAM", ram},
                    {"Videos", videos},
                    {"CurrentResolution", currentResolution},
                    {"AllResolutions", allResolutions},
                    {"Locale", locale}
            };
        }

        /// <summary>
        /// Sends the numeric value of the bundle id, so an id whose integer value is 3 is sent as
        /// "3".
        /// </summary>
        private static string GetBundleId()
        {
            var bundleId = (int)ApplicationHelper.Data.Custom.BundleId;
            return bundleId.ToString();
        }

        /// <summary>
        /// Empty data yields an empty body with no md5. The signature is the MD5 of all values in
        /// enumeration order followed by _md5HashKey; keys are not hashed. For UID=u, CID=c the
        /// body holds UID=u, CID=c and md5, and the hash is taken over "u", "c" and the key joined.
        /// Keys and values are URL-encoded in the body; the hash is taken over the values as they are.
        /// </summary>
        private static string BuildRequestData(Dictionary<string, string> data, bool isJson)
        {
            var result = string.Empty;
            if (data.Count == 0)
                return result;
            // The JSON branch, used for CidUpdate, serializes the dictionary as one object and
            // adds no md5 field.
            if (isJson)
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                return serializer.Serialize(data);
            }
            var hashSource = new List<string>();
            var resultArray = new List<string>();

            foreach (var dataPair in data)
            {
                hashSource.Add(dataPair.Value);
                resultArray.Add($"{WebUtility.UrlEncode(dataPair.Key)}={WebUtility.UrlEncode(dataPair.Value)}");
            }

            hashSource.Add(_md5HashKey);
            var stringToHash = SettingsHelper.Aggregate(hashSource, "");
            var md5Hash = CryptHelper.GetMd5Hash(stringToHash);
            resultArray.Add($"md5={md5Hash}");
            // Joined with &, the md5 pair always comes last, for example UID=u&CID=c&md5= followed
            // by the hash.
            result = SettingsHelper.Aggregate(resultArray, "&");
            return result;
        }

        /// <summary>
        /// Any WebException or ProtocolViolationException, including the WebException that
        /// GetResponseAsync raises for non-success HTTP status codes, yields
        /// ConnectionToServerFailed. Otherwise the body read from the response is parsed by
        /// GetResponseResult, and an empty body leaves ResultUndefined.
        /// </summary>
        private static async Task<SerialValidationResultEnum> GetServerResult(string url, string requestData, bool isJson)
        {
            var result = SerialValidationResultEnum.ResultUndefined;
            var request = await GetHttpWebRequest(url, requestData, isJson);
            var responseData = string.Empty;
            try
            {
                using (var response = await request.GetResponseAsync())
                {
                    var responseStream = response?.GetResponseStream();
                    if (responseStream != null)
                    {
                        var reader = new StreamReader(responseStream);
                        responseData = reader.ReadToEnd();
                    }
                }
            }
            catch (WebException)
            {
                result = SerialValidationResultEnum.ConnectionToServerFailed;
            }
            catch (ProtocolViolationException)
            {
                result = SerialValidationResultEnum.ConnectionToServerFailed;
            }
            result = result == SerialValidationResultEnum.ResultUndefined ? GetResponseResult(responseData) : result;
            return result;
        }

        /// <summary>
        /// Parses the reply without a JSON parser. For {"status":"success","result":1} the trim
        /// strips the outer brace and quote characters, leaving status":"success","result":1, and
        /// splitting on commas and colons yields status", "success", "result" and 1. The status key
        /// is matched with only its trailing quote, which fits only when status is the first key. A
        /// following "success" plus any "result" token gives SuccessfullyValidated, another status
        /// gives ConnectionToDBFailed, and a missing result gives ResultUndefined.
        /// </summary>
        private static SerialValidationResultEnum GetResponseResult(string responseData)
        {
            if (string.IsNullOrEmpty(responseData))
                return SerialValidationResultEnum.ResultUndefined;
            var dataArray = responseData.Trim('"', '{', '}').Split(',', ':');
            var dataIndex = Array.IndexOf(dataArray, @"status""");
            if (dataIndex < 0 || dataArray[dataIndex + 1] != @"""success""")
                return SerialValidationResultEnum.ConnectionToDBFailed;
            if (Array.IndexOf(dataArray, @"""result""") < 0)
                return SerialValidationResultEnum.ResultUndefined;
            return SerialValidationResultEnum.SuccessfullyValidated;
        }

        /// <summary>
        /// Builds the POST and writes the whole body before returning. ContentLength is set from
        /// the UTF-8 byte count first, because HttpWebRequest needs it before the request stream is
        /// opened. Errors while opening or writing the stream are swallowed here, and the request
        /// is still returned.
        /// </summary>
        private static async Task<WebRequest> GetHttpWebRequest(string url, string data, bool isJson)
        {
            var dataBytes = System.Text.Encoding.UTF8.GetBytes(data);
            var request = WebRequest.CreateHttp(url);
            request.Method = "POST";
            request.ContentType = isJson ? "application/json" : "application/x-www-form-urlencoded";
            request.Headers.Add("Session-Id", _sessionToken);
            request.ContentLength = dataBytes.Length;

            //Request
            try
            {
                using (var dataStream = await request.GetRequestStreamAsync())
                {
                    dataStream.Write(dataBytes, 0, dataBytes.Length);
                    dataStream.Close();
                }
            }
            catch (Exception)
            {
                //do nothing
            }
            return request;
        }

        /// <summary>
        /// Hashes the hardware id followed by the Unix time in seconds, so runs on the same machine
        /// that start in different seconds get different tokens.
        /// </summary>
        private static string GetSessionToken()
        {
            var userHid = HardwareHelper.GetUserHID();
            var token = $"{userHid}{DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
            return CryptHelper.GetMd5Hash(token);
        }
    }
}
