using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Reflection;
#pragma warning disable CS8669
#nullable enable
#pragma warning disable CS0618
namespace Refit.Implementation {
    internal static partial class GeneratedJalronor_Sdk_ApiClient
    {
    private sealed partial class JalronorSdkApiClientIdentityIIdentityApi : global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi
    {
        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.AccessResponse>> RefreshAsync(global::Jalronor.Sdk.Identity.Contracts.RefreshRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./refresh";
            var arguments = new object?[] { request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.RefreshRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "RefreshAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./refresh");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.AccessResponse>, global::Jalronor.Sdk.Identity.Contracts.AccessResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse> SignOutAsync(CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./sign-out";
            var arguments = new object?[] { cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "SignOutAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./sign-out");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse, HttpContent>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: false, buffered: false, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.ExternalStartResponse>> StartExternalAsync(string provider, global::Jalronor.Sdk.Identity.Contracts.StartExternalRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(refitSettings);
            var formattedProvider = defaultFormatting
                ? provider
                : GeneratedRequestRunner.FormatUrlParameter(refitSettings, provider, GeneratedParameterAttributeProvider.Empty, typeof(string));
            ((int, int), string) providerSegment = ((11, 21), formattedProvider);
            var __path = GeneratedRequestRunner.BuildRequestPath("./external/{provider}/start", refitSettings.AllowUnmatchedRouteParameters, new ReadOnlySpan<((int, int), string)>(in providerSegment));
            var arguments = new object?[] { provider, request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.StartExternalRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "StartExternalAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./external/{provider}/start");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.ExternalStartResponse>, global::Jalronor.Sdk.Identity.Contracts.ExternalStartResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.AccessResponse>> ExchangeExternalAsync(global::Jalronor.Sdk.Identity.Contracts.ExchangeExternalRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./external/exchange";
            var arguments = new object?[] { request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.ExchangeExternalRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "ExchangeExternalAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./external/exchange");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.AccessResponse>, global::Jalronor.Sdk.Identity.Contracts.AccessResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>> VerifyEmailAsync(global::Jalronor.Sdk.Identity.Contracts.VerifyEmailRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./email/verify";
            var arguments = new object?[] { request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.VerifyEmailRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "VerifyEmailAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./email/verify");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>, global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>> ResendEmailVerificationAsync(CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./email/verification";
            var arguments = new object?[] { cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "ResendEmailVerificationAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./email/verification");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>, global::Jalronor.Sdk.Identity.Contracts.EmailVerificationResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: false, cancellationToken);
        }

        public Task<IApiResponse> RequestPasswordResetAsync(global::Jalronor.Sdk.Identity.Contracts.RequestPasswordResetRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./password/reset-requests";
            var arguments = new object?[] { request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.RequestPasswordResetRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "RequestPasswordResetAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./password/reset-requests");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse, HttpContent>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: false, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse> ResetPasswordAsync(global::Jalronor.Sdk.Identity.Contracts.ResetPasswordRequest request, bool anonymous, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./password/reset";
            var arguments = new object?[] { request, anonymous, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.ResetPasswordRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "ResetPasswordAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./password/reset");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            GeneratedRequestRunner.AddRequestProperty(__rm, "Jalronor.ApiClient.Anonymous", anonymous);

            return GeneratedRequestRunner.SendAsync<IApiResponse, HttpContent>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: false, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse> CloseAccountAsync(global::Jalronor.Sdk.Identity.Contracts.CloseAccountRequest request, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./me/closure";
            var arguments = new object?[] { request, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.CloseAccountRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "CloseAccountAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./me/closure");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse, HttpContent>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: false, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.CurrentUserResponse>> RenameAsync(global::Jalronor.Sdk.Identity.Contracts.RenameUserRequest request, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./me/name";
            var arguments = new object?[] { request, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Put, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.RenameUserRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "RenameAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./me/name");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.CurrentUserResponse>, global::Jalronor.Sdk.Identity.Contracts.CurrentUserResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: refitSettings.Buffered, cancellationToken);
        }

        public Task<IApiResponse> ChangePasswordAsync(global::Jalronor.Sdk.Identity.Contracts.ChangePasswordRequest request, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var __path = "./me/password";
            var arguments = new object?[] { request, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Put, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            __rm.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.ChangePasswordRequest>(refitSettings, request, BodySerializationMethod.Default, buffered: !refitSettings.Buffered);
            __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, refitSettings, RequestCompression.None, System.IO.Compression.CompressionLevel.Optimal);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Identity.IIdentityApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "ChangePasswordAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./me/password");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse, HttpContent>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: false, buffered: refitSettings.Buffered, cancellationToken);
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("InterfaceStubGeneratorV2", "15.0.0.0")]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerNonUserCode]
    [RefitInternalGenerated.Jalronor_Sdk_ApiClient.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    private sealed class JalronorSdkApiClientTenantsITenantsApi : global::Jalronor.Sdk.ApiClient.Tenants.ITenantsApi
    {
        private readonly IRequestBuilder _requestBuilder;
        private readonly RefitSettings _settings;

        public JalronorSdkApiClientTenantsITenantsApi(HttpClient client, IRequestBuilder requestBuilder)
        {
            Client = client;
            _requestBuilder = requestBuilder;
            _settings = requestBuilder.Settings;
        }

        public JalronorSdkApiClientTenantsITenantsApi(HttpClient client, RefitSettings settings)
        {
            Client = client;
            _settings = settings;
        }

        public HttpClient Client { get; }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.TenantsResponse>> TenantsAsync(int? page, int? size, string? search, string? app, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(refitSettings);
            var __queryBuilder = new GeneratedQueryStringBuilder(".", false);
            if (page is not null)
            {
                if (defaultFormatting)
                    __queryBuilder.AddFormattedPreEscapedKey<int>("page", page.Value, null, false);
                else
                    __queryBuilder.AddPreEscapedKey("page", GeneratedRequestRunner.FormatUrlParameter(refitSettings, page, GeneratedParameterAttributeProvider.Empty, typeof(int?)), false);
            }
            if (size is not null)
            {
                if (defaultFormatting)
                    __queryBuilder.AddFormattedPreEscapedKey<int>("size", size.Value, null, false);
                else
                    __queryBuilder.AddPreEscapedKey("size", GeneratedRequestRunner.FormatUrlParameter(refitSettings, size, GeneratedParameterAttributeProvider.Empty, typeof(int?)), false);
            }
            if (search is not null)
                __queryBuilder.AddPreEscapedKey("search", defaultFormatting ? search : GeneratedRequestRunner.FormatUrlParameter(refitSettings, search, GeneratedParameterAttributeProvider.Empty, typeof(string)), false);
            var __path = __queryBuilder.Build();
            var arguments = new object?[] { page, size, search, app, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app?.ToString(), _settings.ValidateHeaders);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Tenants.ITenantsApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "TenantsAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, ".");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.TenantsResponse>, global::Jalronor.Sdk.Identity.Contracts.TenantsResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: false, cancellationToken);
        }

        public Task<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.TenantResponse>> TenantAsync(Guid id, string? app, CancellationToken cancellationToken)
        {
            var refitSettings = _settings;
            var defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(refitSettings);
            string __path;
            if (!defaultFormatting)
            {
                ((int, int), string) idSegment = ((2, 6), GeneratedRequestRunner.FormatUrlParameter(refitSettings, id, GeneratedParameterAttributeProvider.Empty, typeof(Guid)));
                __path = GeneratedRequestRunner.BuildRequestPath("./{id}", refitSettings.AllowUnmatchedRouteParameters, new ReadOnlySpan<((int, int), string)>(in idSegment));
            }
            else
            {
                __path = GeneratedRequestRunner.BuildRequestPath<Guid>("./{id}", refitSettings.AllowUnmatchedRouteParameters, (2, 6), id, null);
            }
            var arguments = new object?[] { id, app, cancellationToken };
            var resolvedPath = __path;
            var __rm = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, resolvedPath, _settings.UrlResolution));
            GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app?.ToString(), _settings.ValidateHeaders);
            GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, refitSettings, typeof(global::Jalronor.Sdk.ApiClient.Tenants.ITenantsApi));
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodName, "TenantAsync");
            GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.RelativePathTemplate, "./{id}");
            if (refitSettings.CaptureMethodArguments)
                GeneratedRequestRunner.AddRequestProperty(__rm, HttpRequestMessageOptions.MethodArguments, arguments);

            return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Identity.Contracts.TenantResponse>, global::Jalronor.Sdk.Identity.Contracts.TenantResponse>(Client, __rm, refitSettings, deserialize: true, deserializeResponse: true, buffered: false, cancellationToken);
        }
    }
    }
} // namespace Refit.Implementation
#pragma warning restore CS0618
#pragma warning restore CS8669
