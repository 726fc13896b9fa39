namespace Consumer.Common
{
    /// <summary>
    /// HTTP status codes as named properties; each returns the standard numeric code from its name.
    /// </summary>
    public static class HttpCodes
    {
        /// <summary>
        /// The request succeeded.
        /// </summary>
        public static int OK200 { get { return 200; } }

        /// <summary>
        /// A Multi-Status response conveys information about multiple resources in situations where multiple status codes might be appropriate. 
        /// </summary>
        public static int MultiStatus207 { get { return 207; } }

        /// <summary>
        /// This response means that server could not understand the request due to invalid syntax.
        /// </summary>
        public static int BadRequest400 { get { return 400; } }

        /// <summary>
        /// Although the HTTP standard specifies "unauthorized", semantically this response means "unauthenticated". 
        /// That is, the client must authenticate itself to get the requested response.
        /// </summary>
        public static int Unauthorized401 { get { return 401; } }

        /// <summary>
        /// The client does not have access rights to the content, i.e. they are unauthorized, so server is rejecting to give proper response. 
        /// Unlike 401, the client's identity is known to the server.
        /// </summary>
        public static int Forbidden403  { get { return 403; } }

        /// <summary>
        /// The server can not find requested resource. 
        /// In the browser, this means the URL is not recognized. 
        /// In an API, this can also mean that the endpoint is valid but the resource itself does not exist. 
        /// Servers may also send this response instead of 403 to hide the existence of a resource from an unauthorized client. 
        /// This response code is probably the most famous one due to its frequent occurrence on the web.
        /// </summary>
        public static int NotFound404 { get { return 404; } }

        /// <summary>
        /// This response is sent when the web server, after performing server-driven content negotiation, 
        /// doesn't find any content that conforms to the criteria given by the user agent.
        /// </summary>
        public static int NotAcceptable406 { get { return 406; } }

        /// <summary>
        /// This response is sent when a request conflicts with the current state of the server.
        /// </summary>
        public static int Conflict409 { get { return 409; } }

        /// <summary>
        /// This response is sent when the requested content has been removed earlier permanently from the server, and there is no forwarding address. 
        /// This response code is cached by default.
        /// </summary>
        public static int Gone410 { get { return 410; } }

        /// <summary>
        /// The media format of the requested data is not supported by the server, so the server is rejecting the request.
        /// </summary>
        public static int UnsupportedMediaType415 { get { return 415; } }

        /// <summary>
        /// This response code means the expectation indicated by the Expect request header field can not be met by the server.
        /// </summary>
        public static int ExpectationFailed417 { get { return 417; } }

        /// <summary>
        /// This response code means that the server refuses to brew coffee because it is, permanently, a teapot. A combined coffee/tea pot that is temporarily out of coffee should instead return 503. 
        /// This HTTP status code is a reference to Hyper Text Coffee Pot Control Protocol defined in April Fools' jokes in 1998 and 2014.
        /// </summary>
        public static int ImATeapot418 { get { return 418; } }

        /// <summary>
        /// Indicates that the server is unwilling to risk processing a request that might be replayed.
        /// </summary>
        public static int TooEarly425 { get { return 425; } }

        /// <summary>
        /// Used in Nginx logs to indicate that the connection was closed by the client 
        /// while the server was still processing its request, making the server unable to send a status code back.
        /// </summary>
        public static int ClientClosedRequest499 { get { return 499; } }

        /// <summary>
        /// The server has encountered a situation it does not know how to handle.
        /// </summary>
        public static int InternalServerError500 { get { return 500; } }

        /// <summary>
        /// This error response means that the server, while working as a gateway to get a response needed to handle the request, got an invalid response.
        /// </summary>
        public static int BadGateway502 { get { return 502; } }

        /// <summary>
        /// The server is not ready to handle the request. 
        /// Common causes are a server that is down for maintenance or that is overloaded. 
        /// Note that together with this response, a user-friendly page explaining the problem should be sent. 
        /// This responses should be used for temporary conditions and the Retry-After HTTP header should, if possible, 
        /// contain the estimated time before the recovery of the service. 
        /// The webmaster must also take care about the caching-related headers that are sent along with this response, 
        /// as these temporary condition responses should usually not be cached.
        /// </summary>
        public static int ServiceUnavailable503 { get { return 503; } }

        /// <summary>
        /// This error response is given when the server is acting as a gateway and cannot get a response in time.
        /// </summary>
        public static int GatewayTimeout504 { get { return 504; } }

        /// <summary>
        /// A timeout occurred when talking to the origin server in a CDN architecture.
        /// </summary>
        public static int Timeout524 { get { return 524; } }
    }
}
