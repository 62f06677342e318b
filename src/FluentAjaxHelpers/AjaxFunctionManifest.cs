/*
 * Renders the client function by filling an embedded JavaScript template: {0} gets the parameter
 * names joined by ", ", {1} their JSON array and {2} the request URL. For parameters id and page
 * these are "id, page" and ["id","page"].
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public class AjaxFunctionManifest : AjaxManifest
    {
        private IEnumerable<string> Parameters;
        private AjaxManifest InnerFunction;

        public AjaxFunctionManifest(string requestUrl, HttpVerbs requestMethod, IEnumerable<string> parameters): base(requestUrl, requestMethod)
        {
            Parameters = parameters;
            InnerFunction = new AjaxJavaScriptFunction(requestUrl, requestMethod);
        }

        public override string ToString()
        {
            var serializer = new JavaScriptSerializer();

            string template;

            var asm = Assembly.GetExecutingAssembly();

            // If no resource has this name, the stream is null and the StreamReader constructor
            // throws.
            using (Stream stream = asm.GetManifestResourceStream("EVVEVAN.Common.Web.Mvc.Templates.AjaxFunctionTemplate.js"))
            {
                var reader = new StreamReader(stream);

                template = reader.ReadToEnd();
            }

            var paramString = "";
            
            var counter = 0;

            foreach (var param in this.Parameters)
            {
                paramString += (counter++>0?", ":"") + param;
            }

            var serializedparamString = serializer.Serialize(this.Parameters);

            // Replace is literal and replaces every occurrence, so a placeholder may appear
            // several times in the template.
            return template.Replace("{0}",paramString).Replace("{1}", serializedparamString).Replace("{2}", this.RequestUrl);
        }
    }
}
