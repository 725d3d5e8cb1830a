/*
 * Turns parsed HTTP requests into calls on registered code. GET requests go by reflection to a
 * public method of a registered controller whose name, or HttpGet action name, matches the URL
 * path, with query values converted to that method's parameter types. POST bodies are routed by
 * their numeric Command field to a registered handler. Both paths write the status block through
 * the processor, then one JSON line built by Serialize; the other static helpers wrap Json.NET
 * deserialization and split form-encoded text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net;
using System.IO;
using Newtonsoft.Json.Linq;

namespace CYNEVIA.Net.Socket
{
    public class GeneralHttpServer : HttpServer
    {
        public GeneralHttpServer(int port) 
            : base(port)
        {
        }

        // 处理base.DoGet方法调用本地方法的情况
        public override void DoGet(HttpProcessor p)
        {
            string http_url = p.http_url;
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // Splitting on both '?' and '&' puts the path first and each query pair after it, so
            // "/Foo?a=1&b" gives ["/Foo", "a=1", "b"]. An empty URL, or one made only of
            // separators, splits into nothing and is answered with 411.
            string[] qsa = http_url.Split(new string[] { "?", "&" }, StringSplitOptions.RemoveEmptyEntries);
            if (qsa == null || qsa.Count() == 0)
            {
                p.WriteFailure(HttpStatusCode.LengthRequired);
                return;
            }
            string action = qsa[0].Trim(new char[] { '/' });
            // 获取请求参数
            for (int i = 1; i < qsa.Length; i++)
            {
                // A pair with no '=' becomes a key with an empty value, so "b" maps to "". Keys
                // and values are percent-decoded, and a repeated key keeps its last value.
                string part = qsa[i].Contains("=") ? qsa[i] : qsa[i] + "=";
                int idx = part.IndexOf('=');
                parameters[Uri.UnescapeDataString(part.Substring(0, idx))] = Uri.UnescapeDataString(part.Substring(idx + 1));
            }

            // Controllers are searched in dictionary order, and the first method whose action
            // matches, ignoring case, ends the search.
            foreach (var controller in HttpHandlerMapping.ControllerMappings)
            {
                var methods = controller.Value.GetType().GetMethods();
                foreach (var m in methods)
                {
                    // GetMethods includes inherited public static and instance methods, so members
                    // declared on object and property or event accessors are skipped here.
                    if (m.DeclaringType == typeof(object) || m.IsSpecialName)
                    {
                        continue;
                    }
                    // Only an attribute of exactly HttpGetAttribute type counts. Without one, the
                    // method's own name is the action; one whose ActionName was never set leaves
                    // methodName null, which no action matches.
                    HttpGetAttribute getAttr = null;
                    var arrAttr = m.GetCustomAttributes(true);
                    foreach (var attr in arrAttr)
                    {
                        if (attr.GetType() == typeof(HttpGetAttribute))
                        {
                            getAttr = attr as HttpGetAttribute;
                            break;
                        }
                    }
                    var methodName = getAttr == null ? m.Name : getAttr.ActionName;
                    // 如果是当前方法
                    if (action.Equals(methodName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        try
                        {
                            List<object> args = new List<object>();
                            foreach (var p_m in m.GetParameters())
                            {
                                if (parameters.ContainsKey(p_m.Name))
                                {
                                    // Arguments bind by parameter name. A value that cannot
                                    // convert throws outside the catch below and reaches the
                                    // processor's catch, which answers 500. Missing parameters are
                                    // passed as null, which reflection turns into the default
                                    // value for value-type parameters.
                                    var d = Convert.ChangeType(parameters[p_m.Name], p_m.ParameterType);
                                    args.Add(d);
                                }
                                else
                                {
                                    args.Add(null);
                                }
                            }
                            // Exceptions thrown inside the invoked method arrive wrapped in
                            // TargetInvocationException; the catch answers 500 with the inner
                            // message as the body.
                            var result = m.Invoke(controller.Value, args.ToArray());

                            var res = GeneralHttpServer.Serialize(result);

                            p.WriteSuccess();
                            p.outputStream.WriteLine(res);
                            return;
                        }
                        catch (TargetInvocationException e)
                        {
                            if (e.InnerException != null)
                            {
                                p.WriteFailure(HttpStatusCode.InternalServerError);
                                p.outputStream.WriteLine(e.InnerException.Message);
                                return;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            p.WriteFailure(HttpStatusCode.NotFound);
        }

        // 处理调用base.DoPost方法的情况
        public override void DoPost(HttpProcessor p, StreamReader inputData)
        {            
            // JObject.Parse throws on text that is not a JSON object, which the processor's catch
            // answers with 500. The typed deserialization then supplies the Command used as the
            // lookup key.
            string data = inputData.ReadToEnd();
            var j = JObject.Parse(data);
            int cmd = j.Value<int>("Command");
            var request = GeneralHttpServer.Deserialize<HttpRequest<object>>(data);
            if (HttpHandlerMapping.Mappings.ContainsKey(request.Command))
            {
                // The handler receives the raw body text, so it deserializes its own payload type.
                // Its return value becomes the response line, and an unregistered command gets
                // 501.
                var res = GeneralHttpServer.Serialize(HttpHandlerMapping.Mappings[request.Command].DoHandler(data));

                p.WriteSuccess();
                p.outputStream.WriteLine(res);
            }
            else
            {
                p.WriteFailure(HttpStatusCode.NotImplemented);
            }
        }

        /// <summary>
        /// Any serialization error yields an empty string instead of an exception, so callers then
        /// write a blank line after a 200 header.
        /// </summary>
        public static string Serialize<T>(T content)
            where T : class
        {
            string jsonStr;
            try
            {
                jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(content);
            }
            catch
            {
                jsonStr = "";
            }
            return jsonStr;
        }

        /// <summary>
        /// Returns null when the text cannot be deserialized into T.
        /// </summary>
        public static T Deserialize<T>(string json)
            where T : class
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Splits "a=1&amp;b=2" into a→"1", b→"2" at each pair's first '=', leaving values
        /// undecoded and dropping any __VIEWSTATE entry. A pair without '=' or a repeated key
        /// throws, and that exception is rethrown as a plain Exception carrying the same message.
        /// </summary>
        public static Dictionary<string, string> GetFormData(string formData)
        {
            try
            {
                var formArrs = formData.Split('&');
                var forms = new Dictionary<string, string>();
                for (var i = 0; i <= formArrs.Length - 1; i++)
                {
                    var j = formArrs[i];
                    var jsplit = j.IndexOf("=", StringComparison.Ordinal);
                    var key = j.Substring(0, jsplit);
                    var value = j.Substring(jsplit + 1, j.Length - jsplit - 1);

                    if (key != "__VIEWSTATE")
                    {
                        forms.Add(key, value);
                    }
                }

                return forms;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
