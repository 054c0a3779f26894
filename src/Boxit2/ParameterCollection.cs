/*
 * Gathers form fields and request headers as string pairs and turns them into a WWWForm or a text
 * listing.
 */
namespace Boxit2
{
    using System.Collections.Generic;
    using UnityEngine;

    public class ParameterCollection
    {
        public Dictionary<string, string> fields = new Dictionary<string, string>();
        public Dictionary<string, string> headers = new Dictionary<string, string>();

        /// <summary>
        /// Keeps the first value for a name; later adds with the same name are ignored, and
        /// AddHeader works the same way.
        /// </summary>
        public void AddField(string name, string value)
        {
            if (!this.fields.ContainsKey(name))
            {
                this.fields.Add(name, value);
            }
        }

        public void AddHeader(string name, string value)
        {
            if (!this.headers.ContainsKey(name))
            {
                this.headers.Add(name, value);
            }
        }

        /// <summary>
        /// Lists headers, then fields, with each group joined by &amp;, and puts a leading &amp; in
        /// front when anything is present; for example, fields a=1 and b=2 give &amp;field
        /// a=1&amp;field b=2, and an empty collection gives an empty string.
        /// </summary>
        public override string ToString()
        {
            string output = string.Empty;
            int i = 0;
            foreach (KeyValuePair<string, string> item in this.headers)
            {
                output = output + string.Format("header {0}={1}", item.Key, item.Value) + ((i == (this.headers.Count - 1)) ? string.Empty : "&");
                i++;
            }
            i = 0;
            foreach (KeyValuePair<string, string> field in this.fields)
            {
                output = output + string.Format("field {0}={1}", field.Key, field.Value) + ((i == (this.fields.Count - 1)) ? string.Empty : "&");
                i++;
            }
            if (!string.IsNullOrEmpty(output))
            {
                output = string.Format("&{0}", output);
            }
            return output;
        }

        public WWWForm ToForm()
        {
            WWWForm form = new WWWForm();
            // With no fields, one fixed pair is added, so the form always carries at least one
            // field.
            if (this.fields.Count == 0)
            {
                form.AddField("FakeKey", "FakeData");
            }
            else
            {
                foreach (KeyValuePair<string, string> field in this.fields)
                {
                    form.AddField(field.Key, field.Value);
                }
            }
            return form;
        }
    }
}
