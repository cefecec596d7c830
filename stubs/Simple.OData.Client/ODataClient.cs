// Stand-in for Simple.OData.Client (not served here): only the members that the app calls. It reads an
// OData entity set with a real HTTP GET of {base}{set}, adds $filter=PROP eq 'value' built from a Filter
// lambda, and maps the JSON "value" array onto T by property name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    public class ODataClientSettings
    {
        public ODataClientSettings(string baseUri)
        {
            BaseUri = baseUri;
        }

        public string BaseUri { get; }

        /// <summary>A set the service does not know (404) then gives no entries instead of an exception.</summary>
        public bool IgnoreResourceNotFoundException { get; set; }
    }

    public class ODataClient
    {
        static readonly HttpClient http = new HttpClient();

        readonly ODataClientSettings settings;

        public ODataClient(ODataClientSettings settings)
        {
            this.settings = settings;
        }

        public BoundClient<T> For<T>(string collectionName)
        {
            return new BoundClient<T>(this, collectionName, null);
        }

        internal async Task<IEnumerable<T>> GetAsync<T>(string collectionName, string filter)
        {
            var uri = settings.BaseUri + collectionName;
            if (filter != null)
                uri += "?$filter=" + Uri.EscapeDataString(filter);

            using (var response = await http.GetAsync(uri).ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound && settings.IgnoreResourceNotFoundException)
                    return new List<T>();
                response.EnsureSuccessStatusCode();
                var body = JObject.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                return body["value"].Select(entry => entry.ToObject<T>()).ToList();
            }
        }
    }

    public class BoundClient<T>
    {
        readonly ODataClient client;
        readonly string collectionName;
        readonly string filter;

        internal BoundClient(ODataClient client, string collectionName, string filter)
        {
            this.client = client;
            this.collectionName = collectionName;
            this.filter = filter;
        }

        /// <summary>Takes a comparison such as x => x.EVENTID == value; the value is read from what the lambda captures.</summary>
        public BoundClient<T> Filter(Expression<Func<T, bool>> expression)
        {
            if (!(expression.Body is BinaryExpression equal) || equal.NodeType != ExpressionType.Equal || !(equal.Left is MemberExpression property))
                throw new NotSupportedException("Only filters of the form x => x.Property == value are supported: " + expression);

            var value = Expression.Lambda(equal.Right).Compile().DynamicInvoke();
            var literal = "'" + Convert.ToString(value)?.Replace("'", "''") + "'";
            return new BoundClient<T>(client, collectionName, property.Member.Name + " eq " + literal);
        }

        public Task<IEnumerable<T>> FindEntriesAsync()
        {
            return client.GetAsync<T>(collectionName, filter);
        }
    }

    /// <summary>The real package needs its V4 adapter referenced at start; this stand-in has nothing to load.</summary>
    public static class V4Adapter
    {
        public static void Reference()
        {
        }
    }
}
