/*
 * Logs in with the stored credentials by posting them as form fields, scrapes a channel id from
 * the channel page, asks the player API for a parameter string, and cuts a ticket and a stream
 * address out of that string. It also has a small config.ini reader for tuning values. The calls
 * form a chain: get_cid, then get_param with its result, then get_ticket and get_rtmp on the same
 * parameter string. WeebUser, WeebPass and SetQuality must be set before the chain starts. Every
 * step reports failure by returning fixed text such as "Connection Error" instead of throwing, so
 * callers must compare results against these strings. Shared state lives in static fields, mainly
 * the latest response cookies and the buffer size that get_rtmp recomputes.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Data;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ConsoleApplication1
{
    internal static class Module2
    {

        /// <summary>
        /// Replaced on every GetHTML call by a new container that holds only that response's
        /// cookies; nothing in this class sends it back on a later request.
        /// </summary>
        public static System.Net.CookieContainer logincookie;
        public static string WeebUser;
        public static string WeebPass;
        public static string appPath = System.AppDomain.CurrentDomain.BaseDirectory;
        public static string VLCPath;
        public static string logFile;
        /// <summary>
        /// Starts at 4,000,000; get_rtmp overwrites it with a config.ini value multiplied by 1000.
        /// </summary>
        public static int BufferSize = 4000000;
        public static System.Data.DataTable ChanelTable = new System.Data.DataTable();
        /// <summary>
        /// When 1, get_param prints the raw parameter string and get_rtmp prints the quality flag
        /// to the console.
        /// </summary>
        public static byte debugg = 0;
        /// <summary>
        /// Only the exact value "HI" lets get_rtmp choose the high-quality stream.
        /// </summary>
        public static string SetQuality;

        /// <summary>
        /// Sends postData as a UTF-8 url-encoded form POST and returns the response body, or
        /// "Connection Error" when any exception is raised. A fresh cookie container is used for
        /// each call, so no cookies carry over between requests.
        /// </summary>
        public static string GetHTML(string URL, string postData)
        {
            string result = default;
            string GetHTMLRet = default;
            // Resets the VB Err object so the Err checks below reflect only this call.
            ProjectData.ClearProjectError();

            try
            {
                byte[] byteArray;
                
                System.Net.HttpWebRequest req;
                System.Net.HttpWebResponse response;

              

                System.IO.StreamReader objReader;
                System.IO.Stream newStream;
                System.Net.CookieContainer newCookieContainer = new System.Net.CookieContainer();


                var encoding = new System.Text.UTF8Encoding();
                byteArray = encoding.GetBytes(postData);



                req = (System.Net.HttpWebRequest)System.Net.HttpWebRequest.Create(URL);
                req.Method = "POST";
                req.KeepAlive = true;
                req.CookieContainer = newCookieContainer;
                req.ContentType = "application/x-www-form-urlencoded";
                req.Referer = URL;
                req.Expect = " ";
                req.UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:15.0) Gecko/20100101 Firefox/15.0.1";
                // The length is the UTF-8 byte count rather than the character count, so non-ASCII
                // credentials still match the body that is written.
                req.ContentLength = byteArray.Length;

                newStream = req.GetRequestStream();
                newStream.Write(byteArray, 0, byteArray.Length);
                newStream.Close();

                response = (System.Net.HttpWebResponse)req.GetResponse();
                newCookieContainer.Add(response.Cookies);
                logincookie = newCookieContainer;

                objReader = new System.IO.StreamReader(response.GetResponseStream());
                result = objReader.ReadToEnd();
                response.Close();


                if (Information.Err().Number != 0)
                {
                    GetHTMLRet = "Connection Error";
                    return GetHTMLRet;
                }



                GetHTMLRet = result;



            }
            catch (Exception exc)
            {

                ProjectData.SetProjectError(exc);

                // SetProjectError loads the exception into Err, so a failure while connecting,
                // uploading or reading returns the error text instead of a partial body.
                if (Information.Err().Number != 0)
                {
                    GetHTMLRet = "Connection Error";
                    Information.Err().Clear();
                    return GetHTMLRet;
                }


                GetHTMLRet = result;

                Information.Err().Clear();

            }
            return GetHTMLRet;
        }
        /// <summary>
        /// Looks up a key in config.ini in the executable's base directory and returns everything
        /// after the first '=' on the matching line. Keys compare case-insensitively but are not
        /// trimmed, and lines starting with # are skipped. A later matching line overrides an
        /// earlier one. Returns "[NOT FOUND]" when no line matches and null when the file cannot be
        /// read.
        /// </summary>
        public static string getINI(string parameter)
        {

            string getINIRet= default;

            string iniPath;
            int pos;
            string tmpstr;
            string setting = default;
            string[] lines;
            ProjectData.ClearProjectError();
            try
            {
                pos = 0;
                iniPath = appPath + "config.ini";
                lines = System.IO.File.ReadAllLines(iniPath);
                setting = "[NOT FOUND]";
                parameter = parameter.ToUpper();

                // Get each line of file
                foreach (string lineInFile in lines)
                {
                    tmpstr = Strings.Left(lineInFile, 1);
                    if (tmpstr != "#")
                    {
                        pos = lineInFile.IndexOf("=");

                        if (pos > -1)
                        {
                            tmpstr = Strings.Left(lineInFile, pos);
                            tmpstr = tmpstr.ToUpper();
                            if (tmpstr == parameter)
                            {
                                // Example: for the line "LowQBufferSize=2000", pos is 14 and the
                                // length is 19, so Right takes 19-14-1 = 4 characters, giving
                                // "2000".
                                setting = Strings.Right(lineInFile, Strings.Len(lineInFile) - pos - 1);
                            }
                        }
                    }

                }

                if (Information.Err().Number != 0)
                {
                    Console.WriteLine("{0} Config.ini error", System.DateTime.Now.ToString());
                    return getINIRet;
                }



                getINIRet = setting;


            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);

                if (Information.Err().Number != 0)
                {
                    Console.WriteLine("{0} Config.ini error", System.DateTime.Now.ToString());
                    Information.Err().Clear();
                    return getINIRet;
                }

                getINIRet = setting;


                Information.Err().Clear();


            }
            return getINIRet;
        }

        /// <summary>
        /// Posts the credentials to the channel page and returns the cid value that follows the
        /// flashvars marker in the HTML, or "Get CID error".
        /// </summary>
        public static object get_cid(string channel_url)
        {

            object get_cidRet = default;

            string html = default;
            int a = default;
            ProjectData.ClearProjectError();
            try
            {


                html = GetHTML(channel_url, "username=" + WebUtility.UrlEncode(WeebUser) + "&userpassword=" + WebUtility.UrlEncode(WeebPass));
                // The marker is 16 characters long, and IndexOf is 0-based while Mid is 1-based,
                // so +17 points Mid at the first character after the marker. A marker at index 100
                // gives Mid start 117, which is 0-based index 116.
                a = html.IndexOf("flashvars=\"&cid=") + 17;
                html = Strings.Mid(html, a, 50);
                // The index of the quote is the length of the id. If no quote appears within the
                // 50 characters, this is -1, Mid throws on the negative length, and the method
                // returns "Get CID error".
                a = html.IndexOf('"');
                if (Information.Err().Number != 0)
                {
                    get_cidRet = "Get CID error";
                    return get_cidRet;
                }


                get_cidRet = Strings.Mid(html, 1, a);
            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                if (Information.Err().Number != 0)
                {
                    get_cidRet = "Get CID error";
                    Information.Err().Clear();
                    return get_cidRet;
                }


                get_cidRet = Strings.Mid(html, 1, a);
                Information.Err().Clear();
            }
            return get_cidRet;
        }

        /// <summary>
        /// Requests player parameters for a cid and returns the reply with ':' and '/' decoded, or
        /// "Connection Error".
        /// </summary>
        public static object get_param(string cid)
        {
            object get_paramRet = default;
            string pParam = default;
            ProjectData.ClearProjectError();
            try
            {
                string url = "http://weeb.tv/api/setPlayer";

                // The cid is appended without URL encoding, while the credentials are encoded.
                pParam = GetHTML(url, "username=" + WebUtility.UrlEncode(WeebUser) + "&userpassword=" + WebUtility.UrlEncode(WeebPass) + "&cid=" + cid + "&watchTime=0&firstConnect=1&ip=NaN");
                // Only these two escapes are decoded, which is enough to make the stream addresses
                // readable; every other %-escape stays as sent.
                pParam = pParam.Replace("%3A", ":");
                pParam = pParam.Replace("%2F", "/");
                if (debugg == 1)
                {
                    Console.WriteLine(pParam);
                }

                if (Information.Err().Number != 0)
                {
                    get_paramRet = "Connection Error";
                    return get_paramRet;
                }


                get_paramRet = pParam;
            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                if (Information.Err().Number != 0)
                {
                    get_paramRet = "Connection Error";
                    Information.Err().Clear();
                    return get_paramRet;
                }
                get_paramRet = pParam;
                Information.Err().Clear();
            }
            return get_paramRet;
        }

        /// <summary>
        /// Extracts the value between "&amp;73=" and the next "&amp;10" in the parameter string.
        /// </summary>
        public static object get_ticket(string param)
        {
            object get_ticketRet = default;
            int a = default;
            ProjectData.ClearProjectError();
            try
            {
                // Example: in "x&73=abc&10=...", "&73=" is at index 1, so a is 6, Mid keeps
                // "abc&10=...", and the "&10" index 3 yields "abc".
                a = param.IndexOf("&73=") + 5;
                param = Strings.Mid(param, a, Strings.Len(param));
                a = param.IndexOf("&10");
                if (Information.Err().Number != 0)
                {
                    get_ticketRet = "Connection error";
                    return get_ticketRet;
                }

                get_ticketRet = Strings.Mid(param, 1, a);
            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                if (Information.Err().Number != 0)
                {
                    get_ticketRet = "Connection error";
                    Information.Err().Clear();
                    return get_ticketRet;
                }

                get_ticketRet = Strings.Mid(param, 1, a);
                Information.Err().Clear();
            }
            return get_ticketRet;
        }

        /// <summary>
        /// Builds the stream address from the fields after "&amp;10" and "&amp;20". It also sets
        /// BufferSize from config.ini according to the quality that was chosen.
        /// </summary>
        public static object get_rtmp(string param)
        {
            object get_rtmpRet = default;
            string srtmp = default;
            string sQuality;
            int a;
            ProjectData.ClearProjectError();
            try
            {

                // The +5 skips "&10" and one more character, which assumes the form "&10=". The
                // address runs up to "&11" and gets "/live" appended.
                a = param.IndexOf("&10") + 5;
                param = Strings.Mid(param, a, Strings.Len(param));
                a = param.IndexOf("&11");
                srtmp = Strings.Mid(param, 1, a) + "/live";

                // The same cut from "&20" to "&8" yields the server's quality flag, where "1"
                // means a high-quality stream is offered.
                a = param.IndexOf("&20") + 5;
                param = Strings.Mid(param, a, Strings.Len(param));
                a = param.IndexOf("&8");
                sQuality = Strings.Mid(param, 1, a);
                if (debugg == 1)
                {
                    Console.WriteLine("Quality = " + sQuality);
                }

                if (SetQuality == "HI")
                {

                    if (sQuality == "1")
                    {
                        srtmp = srtmp + "HI";
                        // A missing key returns "[NOT FOUND]", which ToInteger rejects, so the
                        // call ends as "Connection Error".
                        BufferSize = Conversions.ToInteger(getINI("HIQBufferSize"));
                    }


                }
                else
                {
                    // Any setting other than "HI" forces the low-quality path, whatever the server
                    // offers.
                    sQuality = "0";
                }

                if (Conversions.ToDouble(sQuality) == 0)
                {
                    BufferSize = Conversions.ToInteger(getINI("LowQBufferSize"));
                }


                // Config values are in thousands: 4000 in config.ini gives 4,000,000.
                BufferSize = BufferSize * 1000;

                if (Information.Err().Number != 0)
                {
                    get_rtmpRet = "Connection Error";
                    return get_rtmpRet;
                }


                get_rtmpRet = srtmp;
            }
            catch (Exception exc)
			{
				ProjectData.SetProjectError(exc);
				if (Information.Err().Number != 0)
                {
                    get_rtmpRet = "Connection Error";
                    Information.Err().Clear();
                    return get_rtmpRet;
                }


                get_rtmpRet = srtmp;
                Information.Err().Clear();
            }
            return get_rtmpRet;
        }
    }
}
