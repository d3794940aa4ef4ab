#nullable disable
#pragma warning disable 1591
namespace Refit.Implementation {
    /// <inheritdoc />
    static partial class GeneratedJalronor_Sdk_ApiClient {
        private sealed partial class JalronorSdkApiClientEntitlementsIEntitlementsApi : global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi
        {
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Entitlements.Contracts.TenantEntitlementResponse>> TenantAsync(global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, @"./tenant", @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "TenantAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./tenant");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Entitlements.Contracts.TenantEntitlementResponse>, global::Jalronor.Sdk.Entitlements.Contracts.TenantEntitlementResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> AssignPlanAsync(global::Jalronor.Sdk.Entitlements.Contracts.AssignPlanRequest request, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, @"./plan", @__rsSettings.UrlResolution));
                @__httpRequestMessage.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Entitlements.Contracts.AssignPlanRequest>(@__rsSettings, request, global::Refit.BodySerializationMethod.Default, !@__rsSettings.Buffered);
                @__httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(@__httpRequestMessage.Content, @__rsSettings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "AssignPlanAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./plan");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { request, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, @__rsSettings.Buffered, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> GrantFeatureAsync(global::System.String id, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(@__rsSettings);
                var @__pathValue = new global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>(new global::System.ValueTuple<global::System.Int32, global::System.Int32>(11, 15), @__defaultFormatting ? id : GeneratedRequestRunner.FormatUrlParameter(@__rsSettings, id, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                var @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath(@"./features/{id}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ReadOnlySpan<global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>>(in @__pathValue));
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, @____urlResolvedPath, @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "GrantFeatureAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./features/{id}");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { id, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, false, cancellationToken);
            }
        }
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.PreserveAttribute]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("InterfaceStubGeneratorV2", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed class JalronorSdkApiClientFederationIFederationApi : global::Jalronor.Sdk.ApiClient.Federation.IFederationApi
        {
            private readonly global::Refit.IRequestBuilder? _requestBuilder = default!;
            private readonly global::Refit.RefitSettings? _settings = default!;
            ///<inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            public JalronorSdkApiClientFederationIFederationApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                _requestBuilder = requestBuilder;
                _settings = requestBuilder.Settings;
                Client = client;
            }
            public JalronorSdkApiClientFederationIFederationApi(global::System.Net.Http.HttpClient client, global::Refit.RefitSettings? settings)
            {
                _settings = settings;
                Client = client;
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> TurnOffAsync(global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, @".", @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "TurnOffAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @".");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> DropAsync(global::System.String domain, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(@__rsSettings);
                var @__pathValue = new global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>(new global::System.ValueTuple<global::System.Int32, global::System.Int32>(10, 18), @__defaultFormatting ? domain : GeneratedRequestRunner.FormatUrlParameter(@__rsSettings, domain, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                var @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath(@"./domains/{domain}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ReadOnlySpan<global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>>(in @__pathValue));
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, @____urlResolvedPath, @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "DropAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./domains/{domain}");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { domain, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationResponse>> FederationAsync(global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, @".", @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "FederationAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @".");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationResponse>, global::Jalronor.Sdk.Identity.Contracts.FederationResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainsResponse>> DomainsAsync(global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, @"./domains", @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "DomainsAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./domains");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainsResponse>, global::Jalronor.Sdk.Identity.Contracts.FederationDomainsResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>> ClaimAsync(global::Jalronor.Sdk.Identity.Contracts.ClaimDomainRequest request, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, @"./domains", @__rsSettings.UrlResolution));
                @__httpRequestMessage.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.ClaimDomainRequest>(@__rsSettings, request, global::Refit.BodySerializationMethod.Default, !@__rsSettings.Buffered);
                @__httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(@__httpRequestMessage.Content, @__rsSettings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "ClaimAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./domains");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { request, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>, global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, @__rsSettings.Buffered, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>> VerifyAsync(global::System.String domain, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(@__rsSettings);
                var @__pathValue = new global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>(new global::System.ValueTuple<global::System.Int32, global::System.Int32>(10, 18), @__defaultFormatting ? domain : GeneratedRequestRunner.FormatUrlParameter(@__rsSettings, domain, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                var @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath(@"./domains/{domain}/verify", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ReadOnlySpan<global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>>(in @__pathValue));
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, @____urlResolvedPath, @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "VerifyAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./domains/{domain}/verify");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { domain, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>, global::Jalronor.Sdk.Identity.Contracts.FederationDomainResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationResponse>> WriteAsync(global::Jalronor.Sdk.Identity.Contracts.WriteFederationRequest request, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Put, GeneratedRequestRunner.BuildRelativeUri(Client, @".", @__rsSettings.UrlResolution));
                @__httpRequestMessage.Content = GeneratedRequestRunner.CreateBodyContent<global::Jalronor.Sdk.Identity.Contracts.WriteFederationRequest>(@__rsSettings, request, global::Refit.BodySerializationMethod.Default, !@__rsSettings.Buffered);
                @__httpRequestMessage.Content = GeneratedRequestRunner.CompressBodyContent(@__httpRequestMessage.Content, @__rsSettings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Federation.IFederationApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "WriteAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @".");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { request, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.FederationResponse>, global::Jalronor.Sdk.Identity.Contracts.FederationResponse>(Client, @__httpRequestMessage, @__rsSettings, true, true, @__rsSettings.Buffered, cancellationToken);
            }
        }
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.PreserveAttribute]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("InterfaceStubGeneratorV2", "15.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        private sealed partial class JalronorSdkApiClientMembersIMembersApi : global::Jalronor.Sdk.ApiClient.Members.IMembersApi
        {
            private readonly global::Refit.IRequestBuilder? _requestBuilder = default!;
            private readonly global::Refit.RefitSettings? _settings = default!;
            ///<inheritdoc />
            public global::System.Net.Http.HttpClient Client { get; }
            public JalronorSdkApiClientMembersIMembersApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                _requestBuilder = requestBuilder;
                _settings = requestBuilder.Settings;
                Client = client;
            }
            public JalronorSdkApiClientMembersIMembersApi(global::System.Net.Http.HttpClient client, global::Refit.RefitSettings? settings)
            {
                _settings = settings;
                Client = client;
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> RevokeInvitationAsync(global::System.Guid id, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(@__rsSettings);
                global::System.String @____urlResolvedPath;
                if (!@__defaultFormatting)
                {
                    var @__pathValue = new global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>(new global::System.ValueTuple<global::System.Int32, global::System.Int32>(14, 18), GeneratedRequestRunner.FormatUrlParameter(@__rsSettings, id, GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)));
                    @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath(@"./invitations/{id}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ReadOnlySpan<global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>>(in @__pathValue));
                }
                else
                {
                    @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath<global::System.Guid>(@"./invitations/{id}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.Int32, global::System.Int32>(14, 18), id, null);
                }
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, @____urlResolvedPath, @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "RevokeInvitationAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./invitations/{id}");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { id, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, false, cancellationToken);
            }
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> TurnOffAsync(global::System.Guid id, global::System.String? app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var @__rsSettings = _settings;
                var @__defaultFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(@__rsSettings);
                global::System.String @____urlResolvedPath;
                if (!@__defaultFormatting)
                {
                    var @__pathValue = new global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>(new global::System.ValueTuple<global::System.Int32, global::System.Int32>(2, 6), GeneratedRequestRunner.FormatUrlParameter(@__rsSettings, id, GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)));
                    @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath(@"./{id}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ReadOnlySpan<global::System.ValueTuple<global::System.ValueTuple<global::System.Int32, global::System.Int32>, global::System.String>>(in @__pathValue));
                }
                else
                {
                    @____urlResolvedPath = GeneratedRequestRunner.BuildRequestPath<global::System.Guid>(@"./{id}", @__rsSettings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.Int32, global::System.Int32>(2, 6), id, null);
                }
                var @__httpRequestMessage = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, @____urlResolvedPath, @__rsSettings.UrlResolution));
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-App", app != null ? app.ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(@__httpRequestMessage, "X-Jalronor-Tenant", tenant.HasValue ? tenant.GetValueOrDefault().ToString() : null, @__rsSettings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(@__httpRequestMessage, @__rsSettings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodName, "TurnOffAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./{id}");
                if (@__rsSettings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty<object[]>(@__httpRequestMessage, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[] { id, app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, @__httpRequestMessage, @__rsSettings, true, false, false, cancellationToken);
            }
        }
    }
}
#pragma warning restore 1591
