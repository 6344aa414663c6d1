/*
 * Sends blocking HTTP calls to a REST-style service whose routes follow the pattern
 * "{BaseAPI}/api/{ControllerName}/{action}", and reports the outcome through a return value plus
 * an errorMessage out parameter. Callers set BaseAddress, BaseAPI and, when IsAuthentication is
 * true, Scheme, UserName and Password before calling any request method. Every request method
 * builds a fresh HttpClient, optionally attaches an Authorization header built from
 * "UserName:Password", sends one request and waits on its Result. A non-success status becomes
 * "code (reason)" in errorMessage, success becomes "Success", and exceptions are rethrown to the
 * caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace HttpPackage
{
    public class Consume
    {
        /// <summary>
        /// Parsed with new Uri on every request, so it must be an absolute URI or each call throws
        /// UriFormatException; request paths are resolved relative to it.
        /// </summary>
        public string BaseAddress { get; set; }
        /// <summary>
        /// Prefix placed before "/api/" in every request path; with BaseAPI "v1" and controller
        /// "Orders" the paths start "v1/api/Orders/".
        /// </summary>
        public string BaseAPI { get; set; }
        /// <summary>
        /// When true, every request method computes the Authorization header from Scheme, UserName
        /// and Password just before sending.
        /// </summary>
        public bool IsAuthentication { get; set; }
        /// <summary>
        /// Holds the header credential from the most recent authenticated call; each call
        /// overwrites it, so changing UserName or Password takes effect on the next request.
        /// </summary>
        private string Parameter { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Used as the Authorization scheme name; it must be non-empty when IsAuthentication is
        /// true, because AuthenticationHeaderValue rejects a null or empty scheme.
        /// </summary>
        public string Scheme { get; set; }
        public string UserName { get; set; }
        public Consume()
        {
        }
        /// <summary>
        /// Authentication defaults to off, so a client built with just an address sends no
        /// Authorization header until IsAuthentication is set.
        /// </summary>
        public Consume(string baseAddress, bool isAuthentication = false)
        {
            BaseAddress = baseAddress;
            IsAuthentication = isAuthentication;
        }
        /// <summary>
        /// Returns true on a 2xx status, with errorMessage "Success"; on any other status it
        /// returns false with errorMessage such as "404 (Not Found)". The response body is not
        /// read.
        /// </summary>
        public bool DeleteByID(string ControllerName, string ID, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);

                    //HTTP DELETE

                    if (IsAuthentication)
                    {
                        // For UserName "u" and Password "p" the string "u:p" encodes to "dTpw".
                        // ASCII encoding turns any non-ASCII character into '?' before Base64
                        // encoding.
                        Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                    }
                    // With BaseAPI "v1", ControllerName "Orders" and ID "5", this gives
                    // "v1/api/Orders/DeleteByID/5", resolved against BaseAddress. The ID is
                    // inserted without URL encoding.
                    string requestUri = $"{BaseAPI}/api/{ControllerName}/DeleteByID/{ID}";
                    // Result blocks until the response arrives; a network failure surfaces as an
                    // AggregateException, which the catch below passes on to the caller.
                    HttpResponseMessage Res = client.DeleteAsync(requestUri).Result;
                    if (!Res.IsSuccessStatusCode)
                    {
                        // The numeric status and reason phrase are combined, so a 500 gives "500
                        // (Internal Server Error)".
                        errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                        return false;
                    }
                    else
                    {
                        errorMessage = "Success";
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are not turned into a false return, so callers must handle both the
                // false result and thrown exceptions.
                throw ex;
            }
        }
        /// <summary>
        /// Fetches ".../GetAllRecords" and returns the raw response text for the caller to
        /// deserialize; it returns string.Empty when the status is not successful.
        /// </summary>
        public string Get(string ControllerName, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseAddress);

                //Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                //HTTP GET
                if (IsAuthentication)
                {
                    Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                }
                // No ID or filter segment is added; the controller name alone picks the resource.
                string requestUri = $"{BaseAPI}/api/{ControllerName}/GetAllRecords";
                HttpResponseMessage Res = client.GetAsync(requestUri).Result;
                if (!Res.IsSuccessStatusCode)
                {
                    errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                    return string.Empty;
                }
                else
                {
                    // The body is read only on success, and it is returned exactly as sent, with
                    // no JSON parsing here.
                    string responseBody = Res.Content.ReadAsStringAsync().Result;
                    errorMessage = "Success";
                    return responseBody;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Works like Get, except that the caller's filter text becomes the last path segment.
        /// </summary>
        public string GetByFilter(string ControllerName, string whereClause, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseAddress);

                //Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                //HTTP GET
                if (IsAuthentication)
                {
                    Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                }
                // whereClause is placed in the path as given, so characters such as '/', '?' or
                // '#' change how the URI is parsed unless the caller encodes them first.
                string requestUri = $"{BaseAPI}/api/{ControllerName}/GetByFilter/{whereClause}";
                HttpResponseMessage Res = client.GetAsync(requestUri).Result;
                if (!Res.IsSuccessStatusCode)
                {
                    errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                    return string.Empty;
                }
                else
                {
                    string responseBody = Res.Content.ReadAsStringAsync().Result;
                    errorMessage = "Success";
                    return responseBody;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Returns the raw text of a single record fetched by ID, or string.Empty with the status
        /// in errorMessage.
        /// </summary>
        public string GetByID(string ControllerName, string ID, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseAddress);

                //Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                //HTTP GET
                if (IsAuthentication)
                {
                    Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                }

                string requestUri = $"{BaseAPI}/api/{ControllerName}/GetByID/{ID}";

                HttpResponseMessage Res = client.GetAsync(requestUri).Result;
                if (!Res.IsSuccessStatusCode)
                {
                    errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                    return string.Empty;
                }
                else
                {
                    string responseBody = Res.Content.ReadAsStringAsync().Result;
                    errorMessage = "Success";
                    return responseBody;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        /// <summary>
        /// Serializes one object with Newtonsoft.Json and posts it to ".../AddRecords". The only
        /// result is true or false; any response body is discarded.
        /// </summary>
        public bool Post<T>(T t, string ControllerName, out string errorMessage) where T : class, new()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    string requestUri = $"{BaseAPI}/api/{ControllerName}/AddRecords";

                    //HTTP POST
                    if (IsAuthentication)
                    {
                        Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                    }
                    // The body is sent as UTF-8 JSON with content type application/json. No Accept
                    // header is set here, unlike the GET methods.
                    var Res = client.PostAsync(requestUri, new StringContent(JsonConvert.SerializeObject(t), Encoding.UTF8, "application/json")).Result;
                    if (!Res.IsSuccessStatusCode)
                    {

                        errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                        return false;
                    }
                    else
                    {
                        errorMessage = "Success";
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Overload for a list: the whole list is serialized as one JSON array and sent in a single
        /// request to ".../AddRecordList", so the server receives all items together.
        /// </summary>
        public bool Post<T>(List<T> tList, string ControllerName, out string errorMessage) where T : class, new()
        {
            try
            {
                using (HttpClient client = new HttpClient())
                {
                    client.BaseAddress = new Uri(BaseAddress);
                    string requestUri = $"{BaseAPI}/api/{ControllerName}/AddRecordList";

                    //HTTP POST
                    if (IsAuthentication)
                    {
                        Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                    }
                    // An empty list serializes to "[]" and is still posted.
                    var Res = client.PostAsync(requestUri, new StringContent(JsonConvert.SerializeObject(tList), Encoding.UTF8, "application/json")).Result;
                    if (!Res.IsSuccessStatusCode)
                    {
                        errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                        return false;
                    }
                    else
                    {
                        errorMessage = "Success";
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Despite its name, this issues an HTTP GET to ".../SendOTPEmail/{whereClause}" and
        /// returns the response body as text, following the same success and failure handling as
        /// GetByFilter.
        /// </summary>
        public string SendEmail(string ControllerName, string whereClause, out string errorMessage)
        {
            errorMessage = "";
            try
            {
                using HttpClient client = new HttpClient();
                client.BaseAddress = new Uri(BaseAddress);

                //Define request data format  
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                //HTTP GET
                if (IsAuthentication)
                {
                    Parameter = Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", UserName, Password)));
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(Scheme, Parameter);
                }
                // As in GetByFilter, the caller's text becomes the final path segment without
                // encoding.
                string requestUri = $"{BaseAPI}/api/{ControllerName}/SendOTPEmail/{whereClause}";
                HttpResponseMessage Res = client.GetAsync(requestUri).Result;
                if (!Res.IsSuccessStatusCode)
                {
                    errorMessage = $"{(int)Res.StatusCode} ({Res.ReasonPhrase})";
                    return string.Empty;
                }
                else
                {
                    string responseBody = Res.Content.ReadAsStringAsync().Result;
                    errorMessage = "Success";
                    return responseBody;
                }
            }
            catch (Exception ex)
            {
                // Like the other methods, this passes exceptions to the caller, so a network
                // failure is thrown instead of being reported through errorMessage.
                throw ex;
            }
        }
    }
}
