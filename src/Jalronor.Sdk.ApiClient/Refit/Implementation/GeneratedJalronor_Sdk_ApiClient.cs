/*
 * Implements the billing API interface for Refit by turning each method call into one
 * HttpRequestMessage and handing it to GeneratedRequestRunner.SendAsync along with the shared
 * Client and _settings. Every method follows the same path: read _settings once, build the
 * relative path (filling a route placeholder when the template has one), add query keys for
 * non-null arguments, set the X-Jalronor-App and X-Jalronor-Tenant headers where the method takes
 * them, tag the request with its method name, path template and optionally its raw arguments, then
 * send. WithdrawPriceAsync is the only DELETE; every other method issues a GET. Each call
 * completes with an IApiResponse wrapping the deserialized billing contract type.
 */
#nullable disable

using global::Jalronor.Sdk.ApiClient.Billing;
using global::Jalronor.Sdk.Billing.Contracts;
using global::Refit;
using global::System;
using global::System.Collections.Generic;
using global::System.Net.Http;
using global::System.Threading;
using global::System.Threading.Tasks;

namespace Refit.Implementation
{
    internal static partial class GeneratedJalronor_Sdk_ApiClient
    {
        private sealed partial class JalronorSdkApiClientBillingIBillingApi : global::Jalronor.Sdk.ApiClient.Billing.IBillingApi
        {
            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>> WithdrawPriceAsync(string planId, string currency, string period, string environment, global::System.DateTimeOffset? effectiveFrom, string app, global::System.Threading.CancellationToken cancellationToken)
            {
                // The template is a constant because the same text is used twice: as the input to
                // BuildRequestPath and as the RelativePathTemplate request property. Keeping one
                // constant stops the two uses from drifting apart.
                const string methodName = "WithdrawPriceAsync";
                const string relativePathTemplate = "./prices/{planId}";
                // Holds the arguments in declared parameter order, including the
                // CancellationToken. It is attached to the request only when
                // settings.CaptureMethodArguments is true.
                var arguments__Unsafe = new object[] { planId, currency, period, environment, effectiveFrom, app, cancellationToken };
                // _settings is copied to a local once, so the formatting check, the header
                // validation and the send step in this call all read the same settings instance.
                var settings = _settings;
                // When the default URL parameter formatting applies, strings go in as they are and
                // value types take the typed AddFormattedPreEscapedKey path. Otherwise every value
                // goes through FormatUrlParameter with its declared type.
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // The pair (9, 17) is the position of {planId} in the template. "./prices/" is 9
                // characters, so the placeholder starts at index 9, and its 8 characters end just
                // before index 17. Any edit to the template text must move these offsets with it.
                // The filled path becomes the base that the query builder appends to.
                var builder = new GeneratedQueryStringBuilder(GeneratedRequestRunner.BuildRequestPath(relativePathTemplate, settings.AllowUnmatchedRouteParameters, ((9, 17), usesDefaultUrlParameterFormatting ? planId : GeneratedRequestRunner.FormatUrlParameter(settings, planId, GeneratedParameterAttributeProvider.Empty, typeof(string)))));
                // Each query key is added only when its argument is non-null. A null currency,
                // period or environment leaves that key out entirely rather than sending it empty.
                if (currency != null)
                {
                    builder.AddPreEscapedKey("currency", usesDefaultUrlParameterFormatting ? currency : GeneratedRequestRunner.FormatUrlParameter(settings, currency, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                if (period != null)
                {
                    builder.AddPreEscapedKey("period", usesDefaultUrlParameterFormatting ? period : GeneratedRequestRunner.FormatUrlParameter(settings, period, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                if (environment != null)
                {
                    builder.AddPreEscapedKey("environment", usesDefaultUrlParameterFormatting ? environment : GeneratedRequestRunner.FormatUrlParameter(settings, environment, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                // The nullable DateTimeOffset is unwrapped with .Value only on the default path. A
                // custom formatter receives the nullable value with typeof(DateTimeOffset?) as its
                // declared type.
                if (effectiveFrom is not null)
                {
                    if (usesDefaultUrlParameterFormatting)
                    {
                        builder.AddFormattedPreEscapedKey<global::System.DateTimeOffset>("effectiveFrom", effectiveFrom.Value);
                    }
                    else
                    {
                        builder.AddPreEscapedKey("effectiveFrom", GeneratedRequestRunner.FormatUrlParameter(settings, effectiveFrom, GeneratedParameterAttributeProvider.Empty, typeof(global::System.DateTimeOffset?)));
                    }
                }

                // builder.Build() is called only after all optional keys have been added, so the
                // URI holds the complete query string. It is then resolved against Client
                // according to settings.UrlResolution.
                var httpRequest = new HttpRequestMessage(HttpMethod.Delete, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                // A null app is passed to SetHeader as a null value. For a non-null string,
                // ToString returns the same text.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // Configured request options are applied after the URI and headers are in place,
                // with IBillingApi passed as the interface type.
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                // The method name and path template are stored as request options, so handlers in
                // the HttpClient pipeline can tell which interface method and template produced
                // the request.
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, methodName);
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, relativePathTemplate);
                // Capturing arguments is opt-in because the array holds the caller's raw values,
                // including the CancellationToken.
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, arguments__Unsafe);
                }
                // expectsResponseBody and deserializeResponse are both true, so the response
                // content is read as PlanPriceEntryResponse even though this is a DELETE.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>, global::Jalronor.Sdk.Billing.Contracts.PlanPriceEntryResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlansResponse>> PlansAsync(string product, string currency, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // This path has no placeholder, so the literal "./plans" seeds the builder
                // directly and no route offsets are involved.
                var builder = new GeneratedQueryStringBuilder("./plans");
                // product and currency are both optional filters. Passing null for both sends a
                // bare ./plans request with no query string.
                if (product != null)
                {
                    builder.AddPreEscapedKey("product", usesDefaultUrlParameterFormatting ? product : GeneratedRequestRunner.FormatUrlParameter(settings, product, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                if (currency != null)
                {
                    builder.AddPreEscapedKey("currency", usesDefaultUrlParameterFormatting ? currency : GeneratedRequestRunner.FormatUrlParameter(settings, currency, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }

                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // tenant is a Guid?. A value is sent in the Guid's default string form (32 hex
                // digits in hyphen-separated groups). A null tenant reaches SetHeader as a null
                // value.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "PlansAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./plans");
                if (settings.CaptureMethodArguments)
                {
                    // Here the argument array is created only inside the capture branch. It
                    // follows the parameter order product, currency, app, tenant,
                    // cancellationToken.
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { product, currency, app, tenant, cancellationToken });
                }
                // The task completes with an IApiResponse<PlansResponse>, from which callers read
                // the status and the deserialized body.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlansResponse>, global::Jalronor.Sdk.Billing.Contracts.PlansResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlansOnSaleResponse>> PlansOnSaleAsync(string product, string currency, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // This method takes no app or tenant, so it sets no X-Jalronor headers. Only the
                // two query filters and the configured options shape the request.
                var builder = new GeneratedQueryStringBuilder("./plans/on-sale");
                if (product != null)
                {
                    builder.AddPreEscapedKey("product", usesDefaultUrlParameterFormatting ? product : GeneratedRequestRunner.FormatUrlParameter(settings, product, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                if (currency != null)
                {
                    builder.AddPreEscapedKey("currency", usesDefaultUrlParameterFormatting ? currency : GeneratedRequestRunner.FormatUrlParameter(settings, currency, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }

                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                // With no headers to set, configured options are the first thing applied after the
                // request is created.
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "PlansOnSaleAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./plans/on-sale");
                if (settings.CaptureMethodArguments)
                {
                    // The captured array has just three entries here: product, currency and the
                    // CancellationToken.
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { product, currency, cancellationToken });
                }
                // The response body is deserialized as PlansOnSaleResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlansOnSaleResponse>, global::Jalronor.Sdk.Billing.Contracts.PlansOnSaleResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPricesResponse>> PricesAsync(string currency, global::System.DateTimeOffset? at, string app, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // The path is the fixed "./prices" with no placeholder. Price lookups by plan use
                // the separate "./prices/{planId}" templates below.
                var builder = new GeneratedQueryStringBuilder("./prices");
                if (currency != null)
                {
                    builder.AddPreEscapedKey("currency", usesDefaultUrlParameterFormatting ? currency : GeneratedRequestRunner.FormatUrlParameter(settings, currency, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                // at is added only when it has a value, using the same two formatting branches as
                // effectiveFrom in WithdrawPriceAsync.
                if (at is not null)
                {
                    if (usesDefaultUrlParameterFormatting)
                    {
                        builder.AddFormattedPreEscapedKey<global::System.DateTimeOffset>("at", at.Value);
                    }
                    else
                    {
                        // The custom formatter receives the boxed nullable value and
                        // typeof(DateTimeOffset?), not the unwrapped DateTimeOffset.
                        builder.AddPreEscapedKey("at", GeneratedRequestRunner.FormatUrlParameter(settings, at, GeneratedParameterAttributeProvider.Empty, typeof(global::System.DateTimeOffset?)));
                    }
                }

                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                // Only the app header is set here, because this method takes no tenant.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "PricesAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./prices");
                if (settings.CaptureMethodArguments)
                {
                    // The captured array follows the order currency, at, app, cancellationToken.
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { currency, at, app, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPricesResponse>, global::Jalronor.Sdk.Billing.Contracts.PlanPricesResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceHistoryResponse>> PriceHistoryAsync(string planId, string currency, string period, string app, global::System.Threading.CancellationToken cancellationToken)
            {
                const string methodName = "PriceHistoryAsync";
                const string relativePathTemplate = "./prices/{planId}/history";
                // Built eagerly, like the array in WithdrawPriceAsync, but used only when argument
                // capture is enabled.
                var arguments__Unsafe = new object[] { planId, currency, period, app, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // Uses the same (9, 17) offsets as WithdrawPriceAsync because both templates begin
                // with "./prices/{planId}". The trailing "/history" lies past index 17 and stays
                // literal text.
                var builder = new GeneratedQueryStringBuilder(GeneratedRequestRunner.BuildRequestPath(relativePathTemplate, settings.AllowUnmatchedRouteParameters, ((9, 17), usesDefaultUrlParameterFormatting ? planId : GeneratedRequestRunner.FormatUrlParameter(settings, planId, GeneratedParameterAttributeProvider.Empty, typeof(string)))));
                // currency and period narrow the history query and are left out when null. This
                // method has no environment or effectiveFrom keys.
                if (currency != null)
                {
                    builder.AddPreEscapedKey("currency", usesDefaultUrlParameterFormatting ? currency : GeneratedRequestRunner.FormatUrlParameter(settings, currency, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }
                if (period != null)
                {
                    builder.AddPreEscapedKey("period", usesDefaultUrlParameterFormatting ? period : GeneratedRequestRunner.FormatUrlParameter(settings, period, GeneratedParameterAttributeProvider.Empty, typeof(string)));
                }

                // The query builder is finished only after both optional keys, so the URI carries
                // the full query.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, methodName);
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, relativePathTemplate);
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, arguments__Unsafe);
                }
                // The response body is deserialized as PlanPriceHistoryResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PlanPriceHistoryResponse>, global::Jalronor.Sdk.Billing.Contracts.PlanPriceHistoryResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>> AccountAsync(string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                // With no route or query parameters, the literal path goes straight to
                // BuildRelativeUri, so no builder or formatting check is needed.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, "./account", settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // The tenant header is set after the app header. Both pass through SetHeader,
                // which receives settings.ValidateHeaders.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "AccountAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./account");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                // The response body is deserialized as BillingAccountResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>, global::Jalronor.Sdk.Billing.Contracts.BillingAccountResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SubscriptionsResponse>> SubscriptionsAsync(string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                // Same shape as AccountAsync: a fixed path, app and tenant headers, no query. Only
                // the path and the response type differ.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, "./subscriptions", settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "SubscriptionsAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./subscriptions");
                if (settings.CaptureMethodArguments)
                {
                    // The captured array holds app, tenant and the CancellationToken, in that
                    // order.
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SubscriptionsResponse>, global::Jalronor.Sdk.Billing.Contracts.SubscriptionsResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SubscriptionResponse>> SubscriptionAsync(string product, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                const string methodName = "SubscriptionAsync";
                const string relativePathTemplate = "./subscriptions/{product}";
                var arguments__Unsafe = new object[] { product, app, tenant, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // (16, 25) marks {product}: "./subscriptions/" is 16 characters, and the
                // 9-character placeholder ends just before index 25. The filled path goes straight
                // to BuildRelativeUri without a query builder, because this method has no query
                // parameters.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, GeneratedRequestRunner.BuildRequestPath(relativePathTemplate, settings.AllowUnmatchedRouteParameters, ((16, 25), usesDefaultUrlParameterFormatting ? product : GeneratedRequestRunner.FormatUrlParameter(settings, product, GeneratedParameterAttributeProvider.Empty, typeof(string)))), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // Headers are set after the URI is fixed. Route and header values come from
                // separate arguments, so product never lands in a header.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, methodName);
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, relativePathTemplate);
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, arguments__Unsafe);
                }
                // The response body is deserialized as SubscriptionResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SubscriptionResponse>, global::Jalronor.Sdk.Billing.Contracts.SubscriptionResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SeatsResponse>> SeatsAsync(string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                // Fixed path with app and tenant headers only, following the same steps as
                // AccountAsync.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, "./seats", settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "SeatsAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./seats");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                // The response body is deserialized as SeatsResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.SeatsResponse>, global::Jalronor.Sdk.Billing.Contracts.SeatsResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PaymentMethodResponse>> PaymentMethodAsync(string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                // Fixed path with app and tenant headers only, following the same steps as
                // AccountAsync.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, "./payment-method", settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "PaymentMethodAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./payment-method");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { app, tenant, cancellationToken });
                }
                // The response body is deserialized as PaymentMethodResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.PaymentMethodResponse>, global::Jalronor.Sdk.Billing.Contracts.PaymentMethodResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoicesResponse>> InvoicesAsync(int? page, int? size, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                var builder = new GeneratedQueryStringBuilder("./invoices");
                // page and size are nullable ints. On the default path the unwrapped value goes
                // through the typed Int32 overload; otherwise a custom formatter receives the
                // boxed int? with typeof(int?). A null page or size leaves that key out.
                if (page is not null)
                {
                    if (usesDefaultUrlParameterFormatting)
                    {
                        builder.AddFormattedPreEscapedKey<global::System.Int32>("page", page.Value);
                    }
                    else
                    {
                        builder.AddPreEscapedKey("page", GeneratedRequestRunner.FormatUrlParameter(settings, page, GeneratedParameterAttributeProvider.Empty, typeof(int?)));
                    }
                }
                if (size is not null)
                {
                    if (usesDefaultUrlParameterFormatting)
                    {
                        builder.AddFormattedPreEscapedKey<global::System.Int32>("size", size.Value);
                    }
                    else
                    {
                        builder.AddPreEscapedKey("size", GeneratedRequestRunner.FormatUrlParameter(settings, size, GeneratedParameterAttributeProvider.Empty, typeof(int?)));
                    }
                }

                // The URI is built only after both paging keys have been considered. When both are
                // null, the path is just "./invoices".
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, builder.Build(), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // The tenant header is set the same way as in the other account-scoped methods.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, "InvoicesAsync");
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, "./invoices");
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, new object[] { page, size, app, tenant, cancellationToken });
                }
                // The response body is deserialized as InvoicesResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoicesResponse>, global::Jalronor.Sdk.Billing.Contracts.InvoicesResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }

            /// <inheritdoc />
            public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>> InvoiceAsync(global::System.Guid id, string app, global::System.Guid? tenant, global::System.Threading.CancellationToken cancellationToken)
            {
                const string methodName = "InvoiceAsync";
                const string relativePathTemplate = "./invoices/{id}";
                // id is a non-nullable Guid, so the captured array always holds a real identifier
                // in its first slot.
                var arguments__Unsafe = new object[] { id, app, tenant, cancellationToken };
                var settings = _settings;
                var usesDefaultUrlParameterFormatting = GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(settings);
                // The condition is negated, so the first branch is the custom-formatting one:
                // FormatUrlParameter turns id into a string before substitution. On the default
                // path, the typed BuildRequestPath<Guid> overload receives the raw Guid.
                // "./invoices/" is 11 characters and "{id}" covers indices 11 to 14, which gives
                // the end offset 15.
                var httpRequest = new HttpRequestMessage(HttpMethod.Get, GeneratedRequestRunner.BuildRelativeUri(Client, !usesDefaultUrlParameterFormatting ? GeneratedRequestRunner.BuildRequestPath(relativePathTemplate, settings.AllowUnmatchedRouteParameters, ((11, 15), GeneratedRequestRunner.FormatUrlParameter(settings, id, GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)))) : GeneratedRequestRunner.BuildRequestPath<global::System.Guid>(relativePathTemplate, settings.AllowUnmatchedRouteParameters, (11, 15), id), settings.UrlResolution));
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-App", app != null ? app.ToString() : null, settings.ValidateHeaders);
                // The tenant header follows the app header, as in the other account-scoped calls.
                GeneratedRequestRunner.SetHeader(httpRequest, "X-Jalronor-Tenant", tenant != null ? tenant.ToString() : null, settings.ValidateHeaders);
                GeneratedRequestRunner.AddConfiguredRequestOptions(httpRequest, settings, typeof(global::Jalronor.Sdk.ApiClient.Billing.IBillingApi));
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodName, methodName);
                GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.RelativePathTemplate, relativePathTemplate);
                if (settings.CaptureMethodArguments)
                {
                    GeneratedRequestRunner.AddRequestProperty(httpRequest, HttpRequestMessageOptions.MethodArguments, arguments__Unsafe);
                }
                // The response body is deserialized as InvoiceResponse.
                return GeneratedRequestRunner.SendAsync<IApiResponse<global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>, global::Jalronor.Sdk.Billing.Contracts.InvoiceResponse>(Client, httpRequest, settings, expectsResponseBody: true, deserializeResponse: true, returnResponseTask: false, cancellationToken);
            }
        }
    }
}
