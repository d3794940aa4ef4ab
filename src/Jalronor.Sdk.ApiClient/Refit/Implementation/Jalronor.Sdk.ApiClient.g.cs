namespace Refit.Implementation
{
    internal static partial class GeneratedJalronor_Sdk_ApiClient
    {
    /// <inheritdoc />
    private sealed partial class JalronorSdkApiClientMembersIMembersApi : global::Jalronor.Sdk.ApiClient.Members.IMembersApi
    {
        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> EndSessionAsync(global::System.Guid id, global::System.Guid sessionId, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath("./{id}/sessions/{sessionId}", ___settings.AllowUnmatchedRouteParameters,
                        ((2, 6),
                        __usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.FormatInvariant<global::System.Guid>(id, null) : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, id, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid))),
                        ((16, 27),
                        __usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.FormatInvariant<global::System.Guid>(sessionId, null) : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, sessionId, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)))),
                        ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "EndSessionAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./{id}/sessions/{sessionId}");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {id,sessionId,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, ____request, ___settings, true, false, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> EndSessionsAsync(global::System.Guid id, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete,
                        global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, !__usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath("./{id}/sessions", ___settings.AllowUnmatchedRouteParameters, ((2, 6), global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, id, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)))) : global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath<global::System.Guid>("./{id}/sessions", ___settings.AllowUnmatchedRouteParameters, (2, 6), id, null), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "EndSessionsAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./{id}/sessions");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {id,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, ____request, ___settings, true, false, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> RemoveRoleAsync(global::System.Guid id, string roleId, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath("./{id}/roles/{roleId}", ___settings.AllowUnmatchedRouteParameters,
                        ((2, 6),
                        __usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.FormatInvariant<global::System.Guid>(id, null) : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, id, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid))),
                        ((13, 21),
                        __usesDefaultUrlParameterFormatting ? roleId : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, roleId, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(string)))),
                        ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "RemoveRoleAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./{id}/roles/{roleId}");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {id,roleId,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, ____request, ___settings, true, false, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse> RevokePermissionAsync(global::System.Guid id, string permission, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Delete, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath("./{id}/permissions/{permission}", ___settings.AllowUnmatchedRouteParameters,
                        ((2, 6),
                        __usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.FormatInvariant<global::System.Guid>(id, null) : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, id, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid))),
                        ((19, 31),
                        __usesDefaultUrlParameterFormatting ? permission : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, permission, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(string)))),
                        ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "RevokePermissionAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./{id}/permissions/{permission}");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {id,permission,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse, global::System.Net.Http.HttpContent>(Client, ____request, ___settings, true, false, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.MembersResponse>> MembersAsync(global::System.Nullable<int> page, global::System.Nullable<int> size, string search, string status, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____queryBuilder = new global::Refit.Implementation.GeneratedQueryStringBuilder(".", false);
            if (page != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("page", page.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("page", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, page, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (size != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("size", size.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("size", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, size, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (search != null)
            {
                ____queryBuilder.AddPreEscapedKey("search", __usesDefaultUrlParameterFormatting ? search : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, search, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(string)), false);
            }

            if (status != null)
            {
                ____queryBuilder.AddPreEscapedKey("status", __usesDefaultUrlParameterFormatting ? status : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, status, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(string)), false);
            }

            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, ____queryBuilder.Build(), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "MembersAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, ".");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {page,size,search,status,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.MembersResponse>, global::Jalronor.Sdk.Identity.Contracts.MembersResponse>(Client, ____request, ___settings, true, true, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.PeopleResponse>> PeopleAsync(global::System.Nullable<int> page, global::System.Nullable<int> size, string search, global::System.Nullable<global::System.Guid> tenant, string app, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____queryBuilder = new global::Refit.Implementation.GeneratedQueryStringBuilder("./of-the-app/people", false);
            if (page != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("page", page.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("page", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, page, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (size != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("size", size.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("size", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, size, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (search != null)
            {
                ____queryBuilder.AddPreEscapedKey("search", __usesDefaultUrlParameterFormatting ? search : global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, search, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(string)), false);
            }

            if (tenant != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("tenant", tenant.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("tenant", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, tenant, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<global::System.Guid>)), false);
                }
            }

            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, ____queryBuilder.Build(), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "PeopleAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./of-the-app/people");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {page,size,search,tenant,app,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.PeopleResponse>, global::Jalronor.Sdk.Identity.Contracts.PeopleResponse>(Client, ____request, ___settings, true, true, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.OpenSessionsResponse>> OpenSessionsAsync(global::System.Nullable<int> page, global::System.Nullable<int> size, global::System.Nullable<global::System.Guid> tenant, string app, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____queryBuilder = new global::Refit.Implementation.GeneratedQueryStringBuilder("./of-the-app/open-sessions", false);
            if (page != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("page", page.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("page", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, page, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (size != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("size", size.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("size", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, size, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (tenant != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("tenant", tenant.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("tenant", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, tenant, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<global::System.Guid>)), false);
                }
            }

            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, ____queryBuilder.Build(), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "OpenSessionsAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./of-the-app/open-sessions");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {page,size,tenant,app,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.OpenSessionsResponse>, global::Jalronor.Sdk.Identity.Contracts.OpenSessionsResponse>(Client, ____request, ___settings, true, true, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.MemberResponse>> MemberAsync(global::System.Guid id, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get,
                        global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, !__usesDefaultUrlParameterFormatting ? global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath("./{id}", ___settings.AllowUnmatchedRouteParameters, ((2, 6), global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, id, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Guid)))) : global::Refit.Implementation.GeneratedRequestRunner.BuildRequestPath<global::System.Guid>("./{id}", ___settings.AllowUnmatchedRouteParameters, (2, 6), id, null), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "MemberAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./{id}");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {id,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.MemberResponse>, global::Jalronor.Sdk.Identity.Contracts.MemberResponse>(Client, ____request, ___settings, true, true, false, cancellationToken);
        }

        public global::System.Threading.Tasks.Task<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.InvitationsResponse>> InvitationsAsync(global::System.Nullable<int> page, global::System.Nullable<int> size, string app, global::System.Nullable<global::System.Guid> tenant, global::System.Threading.CancellationToken cancellationToken)
        {
            var ___settings = _settings;
            var __usesDefaultUrlParameterFormatting = global::Refit.Implementation.GeneratedRequestRunner.UsesDefaultUrlParameterFormatting(___settings);
            var ____queryBuilder = new global::Refit.Implementation.GeneratedQueryStringBuilder("./invitations", false);
            if (page != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("page", page.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("page", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, page, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            if (size != null)
            {
                if (__usesDefaultUrlParameterFormatting)
                {
                    ____queryBuilder.AddFormattedPreEscapedKey("size", size.Value, null, false);
                }
                else
                {
                    ____queryBuilder.AddPreEscapedKey("size", global::Refit.Implementation.GeneratedRequestRunner.FormatUrlParameter(___settings, size, global::Refit.Implementation.GeneratedParameterAttributeProvider.Empty, typeof(global::System.Nullable<int>)), false);
                }
            }

            var ____request = new global::System.Net.Http.HttpRequestMessage(global::System.Net.Http.HttpMethod.Get, global::Refit.Implementation.GeneratedRequestRunner.BuildRelativeUri(Client, ____queryBuilder.Build(), ___settings.UrlResolution));
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-App", app?.ToString(), ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.SetHeader(____request, "X-Jalronor-Tenant", tenant.HasValue ? tenant.Value.ToString() : null, ___settings.ValidateHeaders);
            global::Refit.Implementation.GeneratedRequestRunner.AddConfiguredRequestOptions(____request, ___settings, typeof(global::Jalronor.Sdk.ApiClient.Members.IMembersApi));
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.MethodName, "InvitationsAsync");
            global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<string>(____request, global::Refit.HttpRequestMessageOptions.RelativePathTemplate, "./invitations");
            if (___settings.CaptureMethodArguments)
            {
                global::Refit.Implementation.GeneratedRequestRunner.AddRequestProperty<object?[]>(____request, global::Refit.HttpRequestMessageOptions.MethodArguments, new object?[] {page,size,app,tenant,cancellationToken,});
            }
            return global::Refit.Implementation.GeneratedRequestRunner.SendAsync<global::Refit.IApiResponse<global::Jalronor.Sdk.Identity.Contracts.InvitationsResponse>, global::Jalronor.Sdk.Identity.Contracts.InvitationsResponse>(Client, ____request, ___settings, true, true, false, cancellationToken);
        }
    }
    }
}
