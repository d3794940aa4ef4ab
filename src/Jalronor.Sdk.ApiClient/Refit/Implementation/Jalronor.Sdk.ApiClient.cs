/*
 * Declares typed HTTP clients for the platform's API on Refit and registers their factories. When
 * the module loads, Initialize gives RestService two factories for each of nine interfaces: one
 * takes an IRequestBuilder, the other a RefitSettings. Each client method runs the same steps. It
 * captures its arguments and builds an HttpRequestMessage from an HTTP verb and a relative path
 * template, with any slug placed into the path. It then adds body, header, options and metadata,
 * and passes the message to GeneratedRequestRunner.SendAsync. All calls on one instance share the
 * HttpClient and settings fixed at construction, and these methods only read them.
 */
using System.Runtime.CompilerServices;

namespace Refit.Implementation
{
    [global::System.CodeDom.Compiler.GeneratedCode("InterfaceStubGeneratorV2", "15.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    internal static partial class GeneratedJalronor_Sdk_ApiClient
    {
        /// <summary>
        /// The runtime calls Initialize once when the module is loaded, so the registrations happen
        /// without any explicit call. DynamicDependency with All keeps every member of this class,
        /// nested client classes included, when the app is trimmed.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(GeneratedJalronor_Sdk_ApiClient))]
        internal static void Initialize()
        {
            // Each interface gets two registrations. The first factory builds a client from an
            // IRequestBuilder and reads its Settings; the second builds one from a bare
            // RefitSettings. Adding an interface means adding both lines, with the generic
            // argument and the constructed class kept in step.
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Apps.IAppsApi>((client, requestBuilder) => new JalronorSdkApiClientAppsIAppsApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Apps.IAppsApi>((client, settings) => new JalronorSdkApiClientAppsIAppsApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Billing.IBillingApi>((client, requestBuilder) => new JalronorSdkApiClientBillingIBillingApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Billing.IBillingApi>((client, settings) => new JalronorSdkApiClientBillingIBillingApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi>((client, requestBuilder) => new JalronorSdkApiClientEntitlementsIEntitlementsApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi>((client, settings) => new JalronorSdkApiClientEntitlementsIEntitlementsApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Federation.IFederationApi>((client, requestBuilder) => new JalronorSdkApiClientFederationIFederationApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Federation.IFederationApi>((client, settings) => new JalronorSdkApiClientFederationIFederationApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Members.IMembersApi>((client, requestBuilder) => new JalronorSdkApiClientMembersIMembersApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Members.IMembersApi>((client, settings) => new JalronorSdkApiClientMembersIMembersApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Settings.ISettingsApi>((client, requestBuilder) => new JalronorSdkApiClientSettingsISettingsApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Settings.ISettingsApi>((client, settings) => new JalronorSdkApiClientSettingsISettingsApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Storage.IStorageApi>((client, requestBuilder) => new JalronorSdkApiClientStorageIStorageApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Storage.IStorageApi>((client, settings) => new JalronorSdkApiClientStorageIStorageApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi>((client, requestBuilder) => new JalronorSdkApiClientIdentityIIdentityApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi>((client, settings) => new JalronorSdkApiClientIdentityIIdentityApi(client, settings));
            RestService.RegisterGeneratedFactory<global::Jalronor.Sdk.ApiClient.Tenants.ITenantsApi>((client, requestBuilder) => new JalronorSdkApiClientTenantsITenantsApi(client, requestBuilder));
            RestService.RegisterGeneratedSettingsFactory<global::Jalronor.Sdk.ApiClient.Tenants.ITenantsApi>((client, settings) => new JalronorSdkApiClientTenantsITenantsApi(client, settings));
        }

        /// <summary>
        /// Typed client for the app catalog. Every call sends the optional X-Jalronor-App header and
        /// resolves paths relative to the HttpClient base address.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCode("InterfaceStubGeneratorV2", "15.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        sealed class JalronorSdkApiClientAppsIAppsApi : global::Jalronor.Sdk.ApiClient.Apps.IAppsApi
        {
            /// <summary>
            /// Set once by either constructor and passed to both BuildRelativeUri and SendAsync, so
            /// URI building and sending always use the same HttpClient instance.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            /// <summary>
            /// Filled only by the IRequestBuilder constructor; with the RefitSettings constructor
            /// it keeps its default null.
            /// </summary>
            readonly IRequestBuilder _requestBuilder;
            /// <summary>
            /// Source of every per-call option read below: Buffered, ValidateHeaders,
            /// UrlResolution, CaptureMethodArguments and AllowUnmatchedRouteParameters. Because it
            /// is readonly and each method copies it into a local first, a single call sees one
            /// settings object from start to finish.
            /// </summary>
            readonly RefitSettings _settings;

            public JalronorSdkApiClientAppsIAppsApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                _requestBuilder = requestBuilder;
                // The Settings reference is read only here, so the client keeps whatever object
                // requestBuilder.Settings returned at construction. A null requestBuilder throws a
                // NullReferenceException on this line.
                _settings = requestBuilder.Settings;
            }

            /// <summary>
            /// Used when only RefitSettings are supplied; nothing is derived from a request
            /// builder.
            /// </summary>
            public JalronorSdkApiClientAppsIAppsApi(global::System.Net.Http.HttpClient client, RefitSettings settings)
            {
                Client = client;
                _settings = settings;
            }

            /// <summary>
            /// Sends DELETE to ./{slug}/archive, the same path that ArchiveAsync POSTs to, so only
            /// the HTTP verb tells restoring apart from archiving. The method is not async, so an
            /// exception raised while the request is built is thrown straight from the call rather
            /// than through the returned task.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>> RestoreAsync(string slug, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                // Snapshot of every parameter, cancellation token included, in declared order. It
                // is built on every call but attached to the message only when
                // CaptureMethodArguments is on.
                var arguments = new object?[] { slug, app, cancellationToken };
                var settings = _settings;
                // With default URL formatting the slug goes into the path as given. Otherwise
                // FormatUrlParameter converts it using the settings, with no parameter attributes
                // (GeneratedParameterAttributeProvider.Empty) and string as the declared type.
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // The pair (2, 8) lines up with {slug} in the template: the opening brace is at
                // index 2 and index 8 is just past the closing brace. Editing the text before or
                // inside the placeholder therefore means moving these offsets too.
                // AllowUnmatchedRouteParameters is forwarded from settings unchanged.
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./{slug}/archive", settings.AllowUnmatchedRouteParameters, [((2, 8), usesDefaultUrlParameterFormatting ? slug : GeneratedRequestRunner.FormatUrlParameter(settings, slug, GeneratedParameterAttributeProvider.Empty, typeof(global::System.String)))]), settings.UrlResolution));
                // When the caller omits app, null is passed as the value. Whether the header value
                // is checked depends on settings.ValidateHeaders, not on this method.
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                // Passes the interface type IAppsApi, not this class's type, when adding the
                // settings-driven request options.
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                // Records the method name and the unsubstituted path template as request options,
                // which handlers in the HttpClient pipeline can read. Both literals must stay
                // equal to the method name and to the template given to BuildRequestPath.
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "RestoreAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, "./{slug}/archive");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                // The two type arguments are the wrapper and the payload: the task yields an
                // IApiResponse around a RegisteredAppResponse, not the bare model. This request
                // has no body and passes false as the last flag; the methods below that send a
                // body pass settings.Buffered there instead.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>(Client, __httpRequestMessage, settings, true, true, false, cancellationToken);
            }

            /// <summary>
            /// Lists apps with GET on the base path itself ("."). With no route value there is no
            /// formatting step and no BuildRequestPath call.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppsResponse>> AppsAsync(string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object?[] { app, cancellationToken };
                var settings = _settings;
                // BuildRelativeUri still gets settings.UrlResolution, so even the plain "." path
                // is resolved as the settings specify.
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, ".", settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "AppsAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, ".");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppsResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppsResponse>(Client, __httpRequestMessage, settings, true, true, false, cancellationToken);
            }

            /// <summary>
            /// GET on ./{slug}/readiness. Slug handling matches RestoreAsync, and the offsets are
            /// again (2, 8) because {slug} still starts at index 2.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.AppReadinessResponse>> ReadinessAsync(string slug, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object?[] { slug, app, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./{slug}/readiness", settings.AllowUnmatchedRouteParameters, [((2, 8), usesDefaultUrlParameterFormatting ? slug : GeneratedRequestRunner.FormatUrlParameter(settings, slug, GeneratedParameterAttributeProvider.Empty, typeof(global::System.String)))]), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "ReadinessAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, "./{slug}/readiness");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.AppReadinessResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.AppReadinessResponse>(Client, __httpRequestMessage, settings, true, true, false, cancellationToken);
            }

            /// <summary>
            /// POSTs the serialized request to ".", the same path that AppsAsync reads with GET, so
            /// the verb decides between listing and registering.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>> RegisterAsync(global::Jalronor.Sdk.AppCatalog.Contracts.RegisterAppRequest request, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object?[] { request, app, cancellationToken };
                var settings = _settings;
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, ".", settings.UrlResolution));
                // CreateBodyContent serializes request with the default body serialization method
                // and is given !settings.Buffered. The result passes through CompressBodyContent
                // with RequestCompression.None. For example, with Buffered true this call gets
                // false while SendAsync below gets true, so one setting drives both ends.
                __httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(GeneratedRequestRunner.CreateBodyContent(settings, request, BodySerializationMethod.Default, !settings.Buffered), settings, RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "RegisterAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, ".");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                // The last flag is settings.Buffered, the opposite of the value handed to
                // CreateBodyContent above.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>(Client, __httpRequestMessage, settings, true, true, settings.Buffered, cancellationToken);
            }

            /// <summary>
            /// POST with no body to ./{slug}/archive; RestoreAsync sends DELETE to the same path.
            /// Like Restore, Register, ChangeConnection and Rename, it returns a
            /// RegisteredAppResponse.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>> ArchiveAsync(string slug, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object?[] { slug, app, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./{slug}/archive", settings.AllowUnmatchedRouteParameters, [((2, 8), usesDefaultUrlParameterFormatting ? slug : GeneratedRequestRunner.FormatUrlParameter(settings, slug, GeneratedParameterAttributeProvider.Empty, typeof(global::System.String)))]), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "ArchiveAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, "./{slug}/archive");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>(Client, __httpRequestMessage, settings, true, true, false, cancellationToken);
            }

            /// <summary>
            /// PUT to ./{slug}/connection that carries both a route value and a body: the slug goes
            /// into the path and request becomes the content. The steps run as path, content,
            /// header, options, then send.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>> ChangeConnectionAsync(string slug, global::Jalronor.Sdk.AppCatalog.Contracts.ChangeConnectionRequest request, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                // Four slots, because both the route value and the body object are captured
                // alongside app and the token, in parameter order.
                var arguments = new object?[] { slug, request, app, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // The offsets stay (2, 8) because only the text after the placeholder differs from
                // the other slug templates.
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Put, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./{slug}/connection", settings.AllowUnmatchedRouteParameters, [((2, 8), usesDefaultUrlParameterFormatting ? slug : GeneratedRequestRunner.FormatUrlParameter(settings, slug, GeneratedParameterAttributeProvider.Empty, typeof(global::System.String)))]), settings.UrlResolution));
                __httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(GeneratedRequestRunner.CreateBodyContent(settings, request, BodySerializationMethod.Default, !settings.Buffered), settings, RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "ChangeConnectionAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, "./{slug}/connection");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                // Like RegisterAsync, this passes settings.Buffered to SendAsync because a body
                // was attached above.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>(Client, __httpRequestMessage, settings, true, true, settings.Buffered, cancellationToken);
            }

            /// <summary>
            /// PUT to ./{slug}/name with a RenameAppRequest body. Apart from the template and the
            /// body type, it follows ChangeConnectionAsync step for step.
            /// </summary>
            public global::System.Threading.Tasks.Task<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>> RenameAsync(string slug, global::Jalronor.Sdk.AppCatalog.Contracts.RenameAppRequest request, string? app, global::System.Threading.CancellationToken cancellationToken)
            {
                var arguments = new object?[] { slug, request, app, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                var __httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Put, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./{slug}/name", settings.AllowUnmatchedRouteParameters, [((2, 8), usesDefaultUrlParameterFormatting ? slug : GeneratedRequestRunner.FormatUrlParameter(settings, slug, GeneratedParameterAttributeProvider.Empty, typeof(global::System.String)))]), settings.UrlResolution));
                // Uses the same buffering and compression handling as the other methods that send
                // a body. The setting that controls streaming here must match the final flag given
                // to SendAsync below.
                __httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(GeneratedRequestRunner.CreateBodyContent(settings, request, BodySerializationMethod.Default, !settings.Buffered), settings, RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__httpRequestMessage, "X-Jalronor-App", app?.ToString(), settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__httpRequestMessage, settings, typeof(Jalronor.Sdk.ApiClient.Apps.IAppsApi));
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodName, "RenameAsync");
                GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.RelativePathTemplate, "./{slug}/name");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(__httpRequestMessage, HttpRequestMessageOptions.MethodArguments, arguments);
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>, global::Jalronor.Sdk.AppCatalog.Contracts.RegisteredAppResponse>(Client, __httpRequestMessage, settings, true, true, settings.Buffered, cancellationToken);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCode("InterfaceStubGeneratorV2", "15.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        sealed partial class JalronorSdkApiClientBillingIBillingApi : global::Jalronor.Sdk.ApiClient.Billing.IBillingApi
        {
            /// <summary>
            /// The billing client holds the same three pieces of instance state as the apps client:
            /// the HttpClient, a request builder that may be null, and the settings.
            /// </summary>
            public global::System.Net.Http.HttpClient Client { get; }
            readonly IRequestBuilder _requestBuilder;
            readonly RefitSettings _settings;

            /// <summary>
            /// As in the apps client, the settings come from the builder's Settings and are read
            /// once here. A null builder throws a NullReferenceException.
            /// </summary>
            public JalronorSdkApiClientBillingIBillingApi(global::System.Net.Http.HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                _requestBuilder = requestBuilder;
                _settings = requestBuilder.Settings;
            }

            /// <summary>
            /// Construction from settings alone leaves _requestBuilder at null.
            /// </summary>
            public JalronorSdkApiClientBillingIBillingApi(global::System.Net.Http.HttpClient client, RefitSettings settings)
            {
                Client = client;
                _settings = settings;
            }
        }
    }
}
