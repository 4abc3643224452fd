using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Core.Web;

namespace NationalInstruments.Remote.SystemManagement.Software
{
    /// <summary>
    /// Checks whether a connection to a System Web Service can be established.
    /// </summary>
    internal sealed class SystemWebServiceConnectionChecker : Disposable
    {
        /// <summary>
        /// Creates a new <see cref="SystemWebServiceConnectionChecker"/>.
        /// </summary>
        /// <param name="webServicePath">Path to the web service URI (for example: /System/Configuration).</param>
        /// <param name="serviceLocatorFactory">Service locator factory used to get the web server port.</param>
        public SystemWebServiceConnectionChecker(string webServicePath, HttpServiceLocatorFactory serviceLocatorFactory)
        {
            // The leading slash is trimmed because the request URI format string already adds one;
            // "/System/Configuration" becomes "System/Configuration".
            _webServicePath = Uri.EscapeUriString(webServicePath.TrimStart('/'));
            _serviceLocatorFactory = serviceLocatorFactory;
            // The client is created lazily, so a checker that never runs a check never allocates
            // one and disposal skips it.
            _httpClient = new Lazy<HttpClient>(CreateHttpClient);
        }

        /// <summary>
        /// Creates a new <see cref="SystemWebServiceConnectionChecker"/>.
        /// </summary>
        /// <param name="webServicePath">Path to the web service URI (for example: /System/Configuration).</param>
        /// <param name="serviceLocatorFactory">Service locator factory used to get the web server port.</param>
        /// <param name="httpMessageHandler">HTTP message handler used when issuing web requests.</param>
        public SystemWebServiceConnectionChecker(string webServicePath, HttpServiceLocatorFactory serviceLocatorFactory, HttpMessageHandler httpMessageHandler)
            : this(webServicePath, serviceLocatorFactory)
        {
            // Assigned after the chained constructor runs; this is safe only because the lazy
            // client reads the handler on first use, not at construction.
            _httpMessageHandler = httpMessageHandler;
        }

        /// <summary>
        /// Gets the http client being used to check connections.
        /// </summary>
        /// <remarks>
        /// This will be lazily constructed on the first call to CheckAsync.
        /// </remarks>
        public HttpClient HttpClient => _httpClient.Value;

        /// <summary>
        /// Gets whether or not <see cref="HttpClient"/> has been initialized.
        /// </summary>
        public bool HttpClientInitialized => _httpClient.IsValueCreated;

        /// <summary>
        /// Checks whether a connection to a System Web Service (using the web service URI as provided in the constructor) can be established.
        /// </summary>
        /// <param name="address">The network address of the target to check.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to cancel the operation</param>
        /// <returns>A task that returns true if we could get a Web Service to respond, false otherwise.</returns>
        public async Task<bool> CheckAsync(string address, CancellationToken cancellationToken)
        {
            // Only the exception types listed in IsExceptionExpected become a false result; any
            // other exception reaches the caller.
            try
            {
                // Always yields a port, because locator failures and missing or invalid mappings
                // fall back to the default port.
                var port = await GetSystemWebServerPortAsync(address, cancellationToken);
                return await DoesWebServiceRespondAsync(address, port, cancellationToken);
            }
            catch (Exception e) when (IsExceptionExpected(e))
            {
                // For example, if the locator throws a timeout exception then we consider the connection check failed.
            }
            // Reached only when an expected exception was swallowed, including cancellation, so a
            // cancelled check reports false instead of throwing.
            return false;
        }

        /// <summary>
        /// Gets the System Web Server's Port.
        /// </summary>
        private async Task<int> GetSystemWebServerPortAsync(string address, CancellationToken cancellationToken)
        {
            // Only HttpServiceLocatorException is caught here; other locator exceptions reach
            // CheckAsync, which returns false for the expected types.
            try
            {
                var locator = _serviceLocatorFactory.CreateHttpServiceLocator(address);
                var locatorData = await locator.GetServiceDataAsync(SystemWebServerLocatorKey, cancellationToken);
                // The mapping must parse as a ushort and be nonzero, so "0", "70000" or "abc" all
                // fall back to the default port.
                if (locatorData.TryGetValue(PortMappingDataKey, out var portString)
                    && ushort.TryParse(portString, out ushort port)
                    && port > 0)
                {
                    return port;
                }
            }
            catch (HttpServiceLocatorException)
            {
                // If the service locator fails, just return the default port.
            }
            return DefaultSystemWebServerPort;
        }

        /// <summary>
        /// Uses the web service path provided in the constructor and the given port/address to generate the URI to send requests.
        /// </summary>
        /// <param name="address">Network address to send requests to.</param>
        /// <param name="port">Port of the System Web Server.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to cancel the operation</param>
        /// <returns>A task that returns true if the web service responds.</returns>
        private async Task<bool> DoesWebServiceRespondAsync(string address, int port, CancellationToken cancellationToken)
        {
            // An address that does not form a valid URI throws UriFormatException, which
            // CheckAsync treats as a failed check.
            var requestUri = new Uri(FormattableString.Invariant($"http://{address}:{port}/{_webServicePath}"));

            // We are not disposing the http client so, by setting this we can ensure the response message (and its associated resources) are disposed.
            using (var response = await HttpClient.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
            {
                // Only 200 counts as a response; redirects, 401 and other statuses all yield
                // false.
                return response.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Checks whether or not the exception thrown when attempting to check the connection is one we are expecting if things fail.
        /// </summary>
        private bool IsExceptionExpected(Exception e) => e is HttpRequestException || e is OperationCanceledException || e is UriFormatException;

        /// <summary>
        /// Builds the shared client, using the injected handler when one was given.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            var httpClient = _httpMessageHandler != null ? new HttpClient(_httpMessageHandler) : new HttpClient();
            // With 30 seconds, an unresponsive target fails the check through timeout rather than
            // hanging.
            httpClient.Timeout = TimeSpan.FromSeconds(HttpTimeoutSeconds);

            // Setting this means the keep alive header won't get set. This means when the http client encounters an error
            // connecting to a target it will not attempt to use that connection again.
            httpClient.DefaultRequestHeaders.ConnectionClose = true;
            return httpClient;
        }

        /// <summary>
        /// Checks IsValueCreated first so disposing never forces creation of a client that was
        /// never used.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            if (HttpClientInitialized)
            {
                _httpClient.Value.Dispose();
            }
            base.DisposeManagedResources();
        }

        internal const int DefaultSystemWebServerPort = 80;
        internal const int HttpTimeoutSeconds = 30;

        internal const string SystemWebServerLocatorKey = "National Instruments/Web Servers/NI System Web Server/http";
        internal const string PortMappingDataKey = "Mapping";

        private readonly string _webServicePath;
        private readonly HttpServiceLocatorFactory _serviceLocatorFactory;
        private readonly HttpMessageHandler _httpMessageHandler = null;
        private readonly Lazy<HttpClient> _httpClient;
    }
}
