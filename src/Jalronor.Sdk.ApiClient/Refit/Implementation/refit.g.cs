#pragma warning disable
namespace Refit.Implementation
{
    internal static partial class GeneratedJalronor_Sdk_ApiClient
    {
        sealed partial class JalronorSdkApiClientBillingIBillingApi
            : global::Jalronor.Sdk.ApiClient.Billing.IBillingApi
        {
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>> WritePriceAsync(string planId, global::Jalronor.Sdk.Billing.Contracts.WritePlanPriceRequest request, string app, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./prices/{planId}", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(9, 17), ___urlParameterFormattingIsDefault ? planId : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)planId, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), ___settings.UrlResolution));
                __rm.Content = GeneratedRequestRunner.CreateBodyContent(___settings, request, Refit.BodySerializationMethod.Default, !___settings.Buffered);
                __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, ___settings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"WritePriceAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./prices/{planId}");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{planId, request, app, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>, global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>(Client, __rm, ___settings, true, true, ___settings.Buffered, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>> WriteAccountAsync(global::Jalronor.Sdk.Billing.Contracts.BillingAccountRequest request, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, "./account", ___settings.UrlResolution));
                __rm.Content = GeneratedRequestRunner.CreateBodyContent(___settings, request, Refit.BodySerializationMethod.Default, !___settings.Buffered);
                __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, ___settings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"WriteAccountAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./account");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{request, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>, global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>(Client, __rm, ___settings, true, true, ___settings.Buffered, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> SubscribeAsync(global::Jalronor.Sdk.Billing.Contracts.SubscribeRequest request, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, "./subscription", ___settings.UrlResolution));
                __rm.Content = GeneratedRequestRunner.CreateBodyContent(___settings, request, Refit.BodySerializationMethod.Default, !___settings.Buffered);
                __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, ___settings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"SubscribeAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./subscription");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{request, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, __rm, ___settings, true, false, ___settings.Buffered, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.CheckoutResponse>> CheckoutAsync(string product, string? returnUrl, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __ub = new global::Refit.GeneratedQueryStringBuilder(GeneratedRequestRunner.BuildRequestPath("./subscriptions/{product}/checkout", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(16, 25), ___urlParameterFormattingIsDefault ? product : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)product, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), false);
                if (returnUrl != null)
                {
                    __ub.AddPreEscapedKey(global::System.Uri.EscapeDataString("returnUrl"), ___urlParameterFormattingIsDefault ? returnUrl : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)returnUrl, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)), false); 
                }
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, __ub.Build(), ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"CheckoutAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./subscriptions/{product}/checkout");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{product, returnUrl, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.CheckoutResponse>, global::Jalronor.Sdk.Billing.Contracts.CheckoutResponse>(Client, __rm, ___settings, true, true, false, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> CancelAsync(string product, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./subscriptions/{product}/cancel", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(16, 25), ___urlParameterFormattingIsDefault ? product : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)product, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"CancelAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./subscriptions/{product}/cancel");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{product, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, __rm, ___settings, true, false, false, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> ChangePlanAsync(string product, global::Jalronor.Sdk.Billing.Contracts.ChangePlanRequest request, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./subscriptions/{product}/plan", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(16, 25), ___urlParameterFormattingIsDefault ? product : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)product, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), ___settings.UrlResolution));
                __rm.Content = GeneratedRequestRunner.CreateBodyContent(___settings, request, Refit.BodySerializationMethod.Default, !___settings.Buffered);
                __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, ___settings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"ChangePlanAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./subscriptions/{product}/plan");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{product, request, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, __rm, ___settings, true, false, ___settings.Buffered, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> ChangeSeatsAsync(string product, global::Jalronor.Sdk.Billing.Contracts.ChangeSeatsRequest request, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./subscriptions/{product}/seats", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(16, 25), ___urlParameterFormattingIsDefault ? product : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)product, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), ___settings.UrlResolution));
                __rm.Content = GeneratedRequestRunner.CreateBodyContent(___settings, request, Refit.BodySerializationMethod.Default, !___settings.Buffered);
                __rm.Content = GeneratedRequestRunner.CompressBodyContent(__rm.Content, ___settings, global::Refit.RequestCompression.None, global::System.IO.Compression.CompressionLevel.Optimal);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"ChangeSeatsAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./subscriptions/{product}/seats");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{product, request, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, __rm, ___settings, true, false, ___settings.Buffered, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PaymentMethodSessionResponse>> ChangePaymentMethodAsync(string? returnUrl, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __ub = new global::Refit.GeneratedQueryStringBuilder(@"./payment-method", false);
                if (returnUrl != null)
                {
                    __ub.AddPreEscapedKey(global::System.Uri.EscapeDataString("returnUrl"), ___urlParameterFormattingIsDefault ? returnUrl : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)returnUrl, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)), false); 
                }
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, __ub.Build(), ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"ChangePaymentMethodAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./payment-method");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{returnUrl, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PaymentMethodSessionResponse>, global::Jalronor.Sdk.Billing.Contracts.PaymentMethodSessionResponse>(Client, __rm, ___settings, true, true, false, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>> RetryInvoiceAsync(global::System.Guid id, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Post, GeneratedRequestRunner.BuildRelativeUri(Client, ___urlParameterFormattingIsDefault ? GeneratedRequestRunner.BuildRequestPath<global::System.Guid>("./invoices/{id}/retry", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<int, int>(11, 15), id, (string)null) : GeneratedRequestRunner.BuildRequestPath("./invoices/{id}/retry", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(11, 15), GeneratedRequestRunner.FormatUrlParameter(___settings, (object)id, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)))), ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"RetryInvoiceAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./invoices/{id}/retry");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{id, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>, global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>(Client, __rm, ___settings, true, true, false, cancellationToken);
            }
        }

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("InterfaceStubGeneratorV2", "15.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::RefitInternalGenerated.Jalronor_Sdk_ApiClient.PreserveAttribute]
        [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        sealed partial class JalronorSdkApiClientEntitlementsIEntitlementsApi
            : global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi
        {
            private readonly global::Refit.IRequestBuilder _requestBuilder;
            private readonly global::Refit.RefitSettings _settings;

            public global::System.Net.Http.HttpClient Client { get; }
            public JalronorSdkApiClientEntitlementsIEntitlementsApi(global::System.Net.Http.HttpClient client, global::Refit.IRequestBuilder requestBuilder)
            {
                Client = client;
                _requestBuilder = requestBuilder;
                _settings = requestBuilder.Settings;
            }

            public JalronorSdkApiClientEntitlementsIEntitlementsApi(global::System.Net.Http.HttpClient client, global::Refit.RefitSettings settings)
            {
                Client = client;
                _settings = settings;
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> RevokeFeatureAsync(string id, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var ___urlParameterFormattingIsDefault = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath("./features/{id}", ___settings.AllowUnmatchedRouteParameters, new global::System.ValueTuple<global::System.ValueTuple<int, int>, string>(new global::System.ValueTuple<int, int>(11, 15), ___urlParameterFormattingIsDefault ? id : GeneratedRequestRunner.FormatUrlParameter(___settings, (object)id, global::Refit.GeneratedParameterAttributeProvider.Empty, typeof(string)))), ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-Tenant", tenant?.ToString(), ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"RevokeFeatureAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./features/{id}");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{id, app, tenant, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, __rm, ___settings, true, false, false, cancellationToken);
            }

            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Entitlements.Contracts.CatalogResponse>> CatalogAsync(string app, global::System.Threading.CancellationToken cancellationToken)
            {
                var ___settings = _settings;
                var __rm = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, "./catalog", ___settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(__rm, "X-Jalronor-App", app, ___settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(__rm, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Entitlements.IEntitlementsApi));
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.MethodName, @"CatalogAsync");
                GeneratedRequestRunner.AddRequestProperty<string>(__rm, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, @"./catalog");
                if (___settings.CaptureMethodArguments)
                    GeneratedRequestRunner.AddRequestProperty<object[]>(__rm, global::Refit.HttpRequestMessageOptions.MethodArguments, new object[]{app, cancellationToken});
                return GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Entitlements.Contracts.CatalogResponse>, global::Jalronor.Sdk.Entitlements.Contracts.CatalogResponse>(Client, __rm, ___settings, true, true, false, cancellationToken);
            }

        }

    }
}
#pragma warning restore
