/*
 * Tests the help desk service layer's rules by calling its real classes with small in-memory
 * inputs and asserting on what they return or throw. Reply handling, attachment address rewriting,
 * config merging, activation links, permission and filter clauses, custom field selection and the
 * Should guards are each checked directly. One shared config feeds several tests. A recording
 * repository logs calls in order, so the last test can check that requester notifications are
 * switched off before a requester is saved and back on afterwards, even when the save fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Services.UseCases.Asserts;
using HelpDesk.Services.UseCases.ErrorHandling;
using HelpDesk.Services.UseCases.Exceptions;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace HelpDesk.Tests
{
    /// <summary>
    /// The service layer's rules, through its own classes.
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Shared by the handler, replacer and custom field tests: TpUrl is the tracker base that
        /// attachment addresses are matched against, and process 7 has its own field list while
        /// other processes use CustomFields.
        /// </summary>
        private static readonly InMemoryConfig Config = new InMemoryConfig
        {
            TpUrl = "http://tracker.example",
            WebmasterLocation = "webmaster@x.example",
            CustomFields = "Browser, Version",
            CustomFieldsPerProcess = new Dictionary<int, string> { [7] = "Effort" }
        };

        private static void Handle(HttpStatusCode status, string body)
        {
            // A new handler per call, so no state carries over between the cases in the test
            // below.
            new ResponseHandlers(Config, NullLoggerFactory.Instance).Handle(new RestResponse { StatusCode = status, RawContent = body });
        }

        [Fact]
        public void ResponseHandlers_PickTheExceptionAndStatusByTheReply()
        {
            Handle(HttpStatusCode.OK, "{}");
            // An Unauthorized reply surfaces as ApiUnauthorizedException carrying 412
            // PreconditionFailed, not 401.
            Assert.Equal(HttpStatusCode.PreconditionFailed, Assert.Throws<ApiUnauthorizedException>(() => Handle(HttpStatusCode.Unauthorized, "")).StatusCode);
            // OK + 300 is 500, the same status as the next case, so the HTML body rather than the
            // status is what selects this exception and its "unexpected response" text.
            Assert.Contains("unexpected response", Assert.Throws<ErrorResponseException>(() => Handle(HttpStatusCode.OK + 300, "<html>down</html>")).Message);
            // A 500 with only whitespace for a body becomes ApiFailureException reported as 400
            // BadRequest.
            Assert.Equal(HttpStatusCode.BadRequest, Assert.Throws<ApiFailureException>(() => Handle(HttpStatusCode.InternalServerError, " ")).StatusCode);

            // A "Presentational" body is read per item: fieldPath.column becomes the key in Errors
            // and message.value is added to that key's list.
            var presentational = Assert.Throws<ErrorResponseException>(() => Handle(HttpStatusCode.BadRequest,
                "{\"type\":\"Presentational\",\"message\":\"Invalid\",\"details\":{\"items\":[{\"fieldPath\":{\"column\":\"Name\"},\"message\":{\"value\":\"Name is required\"}}]}}"));
            Assert.Equal(new[] { "Name is required" }, presentational.Errors["Name"]);

            // For other JSON errors the outer message is used and the innerException message is
            // not.
            var other = Assert.Throws<ErrorResponseException>(() => Handle(HttpStatusCode.BadRequest, "{\"message\":\"Broken\",\"innerException\":{\"message\":\"Inner\"}}"));
            Assert.Equal("Broken", other.Message);
            // A body that is not JSON is used as the message unchanged.
            Assert.Equal("Bad gateway", Assert.Throws<ErrorResponseException>(() => Handle(HttpStatusCode.BadGateway, "Bad gateway")).Message);
        }

        private static AttachmentsUrlReplacer Replacer()
        {
            // ApplicationRoot "/desk" is the prefix on every rewritten address asserted below.
            return new AttachmentsUrlReplacer(Config, new HelpDeskInfrastructureConfig(null) { ApplicationRoot = "/desk" });
        }

        [Fact]
        public void AttachmentsUrlReplacer_RewritesTrackerAndPortalAddresses()
        {
            var replacer = Replacer();
            // A tracker attachment link with AttachmentID=12, inside request 5, becomes the
            // request-scoped address /desk/api/v1/request/5/attachment/12.
            Assert.Equal("<img src=\"/desk/api/v1/request/5/attachment/12\">",
                replacer.ChangeToServiceDeskUrls(5, "<img src=\"http://tracker.example/Attachment.aspx?AttachmentID=12\">"));
            // A "~/" link with no request becomes the free form /desk/api/v1/attachment/9.
            Assert.Equal("/desk/api/v1/attachment/9", replacer.ChangeToFreeServiceDeskUrl("~/Attachment.aspx?AttachmentID=9"));
            // The reverse turns both forms back into tracker links; the request id 5 is dropped.
            Assert.Equal("a http://tracker.example/Attachment.aspx?AttachmentID=12 b http://tracker.example/Attachment.aspx?AttachmentID=9",
                replacer.ChangeToJalvaRelUrls("a /desk/api/v1/request/5/attachment/12 b /desk/api/v1/attachment/9"));
            // Only free attachment ids are returned, in text order, so the request-scoped 3 is
            // skipped and 9, 10 remain.
            Assert.Equal(new[] { 9, 10 }, replacer.GetFreeAttachmentIds("/desk/api/v1/attachment/9 /desk/api/v1/request/5/attachment/3 /desk/api/v1/attachment/10"));
            // Null text comes back as null rather than throwing.
            Assert.Null(replacer.ChangeToServiceDeskUrls(5, null));
        }

        [Fact]
        public void ApplyAttachmentsUrlReplace_UsesTheRequestOfAComment()
        {
            var useCase = new ApplyAttachmentsUrlReplaceUseCase(Replacer());
            // The comment's General.Id of 8 is the request id used to build the address.
            var comment = new Comment { General = new General { Id = 8 }, Description = "http://tracker.example/Attachment.aspx?AttachmentID=1" };
            // Rewrites the comment's Description in place; the call returns nothing that is
            // checked.
            useCase.ApplyServiceDeskUrls(comment);
            Assert.Equal("/desk/api/v1/request/8/attachment/1", comment.Description);
            // Applying the reverse restores the exact original tracker link.
            useCase.ApplyJalvarelUrls(comment);
            Assert.Equal("http://tracker.example/Attachment.aspx?AttachmentID=1", comment.Description);
        }

        [Fact]
        public void MergeConfigStrategy_KeepsCurrentReferencesTakesTheFlagsAndCopiesForOneField()
        {
            var strategy = new MergeConfigStrategy();
            var current = new InMemoryConfig { PortalName = "Desk", TpUrl = "http://a", IsGlobal = true, CustomFields = "Browser" };
            var diff = new InMemoryConfig { TpUrl = "http://b", IsGuestAllowed = true };

            // With no current config the diff object itself is returned, not a copy.
            Assert.Same(diff, strategy.GetNewWithChanges(null, diff));
            var merged = strategy.GetNewWithChanges(current, diff);
            // PortalName, unset in the diff, stays "Desk"; TpUrl comes from the diff; both flags
            // come from the diff, so IsGlobal drops from true to its default false.
            Assert.Equal(("Desk", "http://b", false, true), (merged.PortalName, merged.TpUrl, merged.IsGlobal, merged.IsGuestAllowed));
            // CustomFields ends up null even though current had "Browser" and the diff left it
            // unset.
            Assert.Null(merged.CustomFields);

            // Sets a single property chosen by reflection on a new config; other values such as
            // PortalName carry over.
            var updated = strategy.GetNewWithUpdatedField(current, typeof(InMemoryConfig).GetProperty("LogoFileName"), "logo.png");
            Assert.Equal(("logo.png", "Desk"), (updated.LogoFileName, updated.PortalName));
            // The source config is left untouched.
            Assert.Null(current.LogoFileName);
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void RequesterActivationHelper_AcceptsOnlyASignedUnexpiredLink()
        {
            var helper = new RequesterActivationHelper();
            // The token is Base64 of "email:number"; GetRequesterEmail returns the part before the
            // colon.
            var token = Base64("sam@x.example:1");
            // Dates are Base64 of an ISO "s" timestamp, one a day ahead and one a day behind.
            var date = Base64(DateTime.UtcNow.AddDays(1).ToString("s"));
            var expired = Base64(DateTime.UtcNow.AddDays(-1).ToString("s"));

            // A parameter computed from the same token and date validates.
            Assert.True(helper.ValidateParameters(token, date, helper.GetValidationParameter(token, date)));
            Assert.Equal("sam@x.example", helper.GetRequesterEmail(token));
            // A parameter signed over a different date fails, though the date passed in is still
            // valid.
            Assert.False(helper.ValidateParameters(token, date, helper.GetValidationParameter(token, expired)));
            // A correctly signed but past date fails.
            Assert.False(helper.ValidateParameters(token, expired, helper.GetValidationParameter(token, expired)));
            // A null date fails instead of throwing.
            Assert.False(helper.ValidateParameters(token, null, "x"));
        }

        /// <summary>
        /// Each access builds a new user; Guest keeps default values, and its Id shows up as 0 in
        /// the my-requests filter.
        /// </summary>
        private static UserData Guest => new UserData();
        private static UserData Requester => new UserData { Id = 20, Role = UserEntityKind.Requester };
        private static UserData Staff => new UserData { Id = 10, Role = UserEntityKind.Technician };

        [Fact]
        public void RequestsPermissions_NarrowGuestsAndRequestersNotStaff()
        {
            // Guests get the caller's filter in parentheses, then the product and not-private
            // clauses.
            Assert.Equal("(id=5) and (project.isProduct == true) and (isPrivate == false)", new ApplyRequestsPermissionsUseCase(Guest).Apply("id=5"));
            // With a null filter there is no leading clause, and a requester also sees private
            // requests that list their id 20.
            Assert.Equal("(project.isProduct == true) and (isPrivate == false or requesters.Count(id = 20) > 0)", new ApplyRequestsPermissionsUseCase(Requester).Apply(null));
            // Staff with an empty filter get only the product clause.
            Assert.Equal("(project.isProduct == true)", new ApplyRequestsPermissionsUseCase(Staff).Apply(""));
        }

        [Fact]
        public void MyRequestsFilter_AppliesToRequestersAndGuestsOfANonGlobalPortal()
        {
            var local = new InMemoryConfig { IsGlobal = false };
            // On a non-global portal a requester's filter is narrowed to requests that list them.
            Assert.Equal("(id=5) and (requesters.Count(id = 20) > 0)", new ApplyMyRequestsFilterUseCase(Requester, local).Apply("id=5"));
            // A guest uses id 0, and with a null filter the clause stands alone without
            // parentheses.
            Assert.Equal("requesters.Count(id = 0) > 0", new ApplyMyRequestsFilterUseCase(Guest, local).Apply(null));
            // Staff filters pass through unchanged.
            Assert.Equal("id=5", new ApplyMyRequestsFilterUseCase(Staff, local).Apply("id=5"));
            // On a global portal even a requester's filter is unchanged.
            Assert.Equal("id=5", new ApplyMyRequestsFilterUseCase(Requester, new InMemoryConfig { IsGlobal = true }).Apply("id=5"));
        }

        [Fact]
        public void VoteSelectorAndProducts_WhereAndSelectClauses()
        {
            var fields = new[] { "Id" };
            Assert.Equal(fields, new ApplyCurrentUserVoteSelectorUseCase(Guest).Apply(fields));
            // Only a signed-in requester gets an extra IsVoted select field built from their id.
            Assert.Equal(new[] { "Id", "IsVoted:Requesters.Count(Id = 20) > 0" }, new ApplyCurrentUserVoteSelectorUseCase(Requester).Apply(fields));
            Assert.Equal("isProduct == true", new ApplyProductsPermissionsUseCase().GetProductPermissions());
        }

        [Fact]
        public void CustomFieldsFilter_ByProcessElseTheDefaultElseNone()
        {
            var fields = new[] { "browser", "Version", "Effort" }.Select(name => new CustomField { Name = name }).ToList();
            var filter = new ApplyCustomFieldsFilterUseCase(Config);
            // Process 7 has its own entry, so only "Effort" is kept.
            Assert.Equal(new[] { "Effort" }, filter.ApplyCustomFieldsFilter(fields, 7).Select(f => f.Name));
            // Process 3 falls back to CustomFields "Browser, Version"; "browser" still matches, so
            // matching ignores case and the space after the comma.
            Assert.Equal(new[] { "browser", "Version" }, filter.ApplyCustomFieldsFilter(fields, 3).Select(f => f.Name));
            // With neither setting, no fields are kept.
            Assert.Empty(new ApplyCustomFieldsFilterUseCase(new InMemoryConfig()).ApplyCustomFieldsFilter(fields, 3));
        }

        [Fact]
        public void Should_ThrowsABadRequestWithTheMessage()
        {
            // Should failures are ErrorResponseException with a nullable StatusCode of 400 and the
            // given message.
            var failed = Assert.Throws<ErrorResponseException>(() => Should.Be.NotNull(null, "General field should be provided"));
            Assert.Equal(("General field should be provided", HttpStatusCode.BadRequest), (failed.Message, failed.StatusCode.Value));
            // Different Project instances with the same Id pass, so membership is not by
            // reference.
            Should.Be.InSet(new Project { Id = 2 }, new[] { new Project { Id = 1 }, new Project { Id = 2 } });
            Assert.Throws<ErrorResponseException>(() => Should.Be.InSet(new Priority { Id = 3 }, new[] { new Priority { Id = 1 } }));
            // A null value is never in the set.
            Assert.Throws<ErrorResponseException>(() => Should.Be.InSet(null, new[] { new Priority { Id = 1 } }));
        }

        /// <summary>
        /// Logs calls in order so the test can check the sequence; settings saves are logged with
        /// their two notification flags.
        /// </summary>
        private class RecordingRepository : IRepository
        {
            public readonly List<string> Calls = new List<string>();
            public bool FailSave;

            public Task<IList<TEntity>> GetAll<TEntity>(QueryParameters parameters = null)
            {
                Calls.Add("get " + typeof(TEntity).Name);
                // Returns one settings record with NotifyRequester on and
                // NotifyAutoCreatedRequester off; Cast only succeeds when TEntity is
                // GlobalSettings or a type it converts to.
                IList<TEntity> settings = new[] { new GlobalSettings { Id = 1, NotifyRequester = true, NotifyAutoCreatedRequester = false } }.Cast<TEntity>().ToList();
                return Task.FromResult(settings);
            }

            public Task<TEntity> Save<TEntity>(TEntity entity) where TEntity : IdHolder, new()
            {
                Calls.Add(entity is GlobalSettings settings ? $"notify {settings.NotifyRequester}/{settings.NotifyAutoCreatedRequester}" : "save " + typeof(TEntity).Name);
                // Only non-settings saves fail, so restoring notifications can still succeed after
                // a failed save.
                return FailSave && !(entity is GlobalSettings) ? throw new ErrorResponseException("Email is taken") : Task.FromResult(entity);
            }

            /// <summary>
            /// Any call to these throws NotSupportedException and fails the test.
            /// </summary>
            public Task Delete<TEntity>(TEntity entity) where TEntity : IdHolder => throw new NotSupportedException();
            public Task Attach<TParentEntity, TChildEntity>(int parentEntityId, int childEntityId) where TParentEntity : IdHolder, new() where TChildEntity : IdHolder, new() => throw new NotSupportedException();
            public Task Detach<TParentEntity, TChildEntity>(int parentEntityId, int childEntityId) where TParentEntity : IdHolder, new() where TChildEntity : IdHolder, new() => throw new NotSupportedException();
            public Task<TEntity> BatchSave<TEntity>(IEnumerable<TEntity> entity) where TEntity : new() => throw new NotSupportedException();
        }

        [Fact]
        public async Task CreateRequester_SwitchesRequesterNotificationsOffAndBackOnAroundTheSave()
        {
            var repository = new RecordingRepository();
            var notifications = new DisableRequesterNotificationsUseCase(new GetGlobalSettingsUseCase(repository), new SetGlobalSettingsUseCase(repository));
            await new CreateRequesterUseCase(repository, notifications).CreateRequester(new Requester { Email = "a@x.example" });

            // Read settings, turn both flags off, save the requester, then restore the values that
            // were read (True/False).
            Assert.Equal(new[] { "get GlobalSettings", "notify False/False", "save Requester", "notify True/False" }, repository.Calls);

            // A failed save still switches them back on, on sign-up and on a requester's profile.
            var failing = new RecordingRepository { FailSave = true };
            notifications = new DisableRequesterNotificationsUseCase(new GetGlobalSettingsUseCase(failing), new SetGlobalSettingsUseCase(failing));
            await Assert.ThrowsAsync<ErrorResponseException>(() => new CreateRequesterUseCase(failing, notifications).CreateRequester(new Requester()));
            // The constructor's null arguments are services this path does not use.
            await Assert.ThrowsAsync<ErrorResponseException>(() => new AuthenticationUseCase(null, null, failing, null, null, null, notifications).CreateRequester(new Requester()));
            await Assert.ThrowsAsync<ErrorResponseException>(() => new UpdateProfileSettingsUseCase(failing, Requester, notifications).Save(new UserBase()));
            // Each of the three failing use cases restored the settings exactly once.
            Assert.Equal(3, failing.Calls.Count(call => call == "notify True/False"));
        }
    }
}
