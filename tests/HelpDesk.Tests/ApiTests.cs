/*
 * Drives the help desk HTTP API end to end and checks both the answers and what ends up stored.
 * Each test builds its own Portal inside a using block and gets a signed-in or anonymous client
 * from it. It then calls endpoints under /api/v1 and asserts status codes and JSON fields read
 * through ReadJson. Side effects are verified by querying stored data with Portal.Tracked, passing
 * a selection string and an optional filter. The seeded ids recur across tests: users 20 and 21,
 * products 100 and 101, project 102, requests 200 to 203, comments 300 and 301, and attachment
 * 400.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HelpDesk.Tests
{
    public class ApiTests
    {
        /// <summary>
        /// Builds a multipart body holding one file part under the given form field name and file
        /// name. Callers may Add further string parts to the returned content, as the avatar and
        /// widget tests do.
        /// </summary>
        private static MultipartFormDataContent Upload(string field, byte[] content, string fileName, string contentType)
        {
            var file = new ByteArrayContent(content);
            // The media type is set on the file part itself, which is what the server sees as the
            // file's type; the widget test later finds image/png stored as the attachment's
            // mimeType.
            file.Headers.ContentType = new MediaTypeHeaderValue(contentType);
            return new MultipartFormDataContent { { file, field, fileName } };
        }

        [Fact]
        public async Task ListRequests_ShowsWhatTheRequesterMaySeeWithRulesApplied()
        {
            using (var portal = new Portal())
            {
                // This account turns out to be user 21, the owner recorded when it saves a request
                // in a later test.
                var client = await portal.SignedIn("sam@customer.example", "sam");
                // orderBy=id makes the list order fixed, so the assertion can compare an exact
                // sequence rather than a set.
                var requests = (JArray)await (await client.GetAsync("/api/v1/request?orderBy=id")).ReadJson();

                // 201 is private to Rita, 203 belongs to a project that is no product.
                Assert.Equal(new[] { 200, 202 }, requests.Select(r => (int)r["Id"]));
                // Because of the id ordering, index 0 is request 200.
                var crash = requests[0];
                // Request 200 reports IsVoted for this user and two votes in all, so one vote
                // comes from another account.
                Assert.True((bool)crash["IsVoted"]);
                Assert.Equal(2, (int)crash["VotesCount"]);
                // The description served back holds a URL to attachment 400 under request 200's
                // attachment route.
                Assert.Contains("/api/v1/request/200/attachment/400", (string)crash["Description"]);

                // The where filter spreads an or across a line break and is URL-encoded; it must
                // give the same two ids as the unfiltered list.
                var multiLine = (JArray)await (await client.GetAsync("/api/v1/request?orderBy=id&where=" + WebUtility.UrlEncode("id = 202 or\nid = 200"))).ReadJson();
                Assert.Equal(new[] { 200, 202 }, multiLine.Select(r => (int)r["Id"]));
            }
        }

        [Fact]
        public async Task OneRequest_CarriesItsCustomFieldsFilteredAndOrdered_AccessIsChecked()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("sam@customer.example", "sam");
                var request = await (await client.GetAsync("/api/v1/request/200")).ReadJson();
                // Only these two custom fields come back, in this order, for request 200.
                Assert.Equal(new[] { "Version", "Browser" }, request["CustomValues"]["CustomFields"].Select(f => (string)f["Name"]));

                // A private request of another user answers 404 rather than 403.
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/v1/request/201")).StatusCode);
                // hasAccess reports access as a JSON Result flag with a normal response, not
                // through the status code.
                Assert.True((bool)(await (await client.GetAsync("/api/v1/request/202/hasAccess")).ReadJson())["Result"]);
                Assert.False((bool)(await (await client.GetAsync("/api/v1/request/201/hasAccess")).ReadJson())["Result"]);
            }
        }

        [Fact]
        public async Task SaveRequest_CreatesOneOwnedByTheUserAndLinksFreeAttachments()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("sam@customer.example", "sam");
                // An editor upload to /api/v1/attachment is tied to no request; its returned Url
                // is embedded in the new request's description below.
                var upload = await (await client.PostAsync("/api/v1/attachment", Upload("upload", new byte[] { 1, 2 }, "a.bin", "application/octet-stream"))).ReadJson();
                // No id is sent, so this creates a request; priority 51 and request type 60 are
                // the values the refusal test accepts.
                var saved = await client.PostAsync("/api/v1/request", Portal.Json(new
                {
                    name = "Sync fails", description = $"<img src=\"{upload["Url"]}\">", productId = 100, priorityId = 51, requestTypeId = 60, isPrivate = true,
                    customFields = new[] { new { name = "Browser", value = "Edge" } }
                }));
                var id = (int)(await saved.ReadJson())["Id"];

                // Tracked reads back the stored request by id, projecting owner, requesters, state
                // name, custom values and attachment ids; [0] takes the single matching row.
                var stored = (await portal.Tracked("requests", "{owner:{owner.id},requesters:requesters.Select({id}),entityState:{entityState.name},customValues,attachments:attachments.Select({id})}", $"id={id}"))[0];
                // The body named no owner, yet owner and sole requester are both user 21, the
                // signed-in account.
                Assert.Equal(21, (int)stored["owner"]["id"]);
                Assert.Equal(new[] { 21 }, stored["requesters"].Select(r => (int)r["id"]));
                Assert.Equal("New", (string)stored["entityState"]["name"]);
                Assert.Equal("Edge", (string)stored["customValues"]["customFields"][0]["value"]);
                // Exactly one attachment is linked: the free upload whose URL appeared in the
                // description.
                Assert.Single(stored["attachments"]);
            }
        }

        [Fact]
        public async Task SaveRequest_RefusesUnknownValuesOtherOwnersAndGuests()
        {
            // Guests are allowed by configuration here, yet the anonymous post below still gets
            // 401.
            using (var portal = new Portal(new Dictionary<string, string> { ["isGuestAllowed"] = "true" }))
            {
                var client = await portal.SignedIn("sam@customer.example", "sam");
                // Project 102 exists but is not a product, so it is refused with 400.
                var notAProduct = await client.PostAsync("/api/v1/request", Portal.Json(new { name = "x", productId = 102, priorityId = 51, requestTypeId = 60, isPrivate = false }));
                Assert.Equal(HttpStatusCode.BadRequest, notAProduct.StatusCode);
                // Priority 52 is not among the priorities listed later (50 and 51), so it is
                // refused with 400.
                var notARequestPriority = await client.PostAsync("/api/v1/request", Portal.Json(new { name = "x", productId = 100, priorityId = 52, requestTypeId = 60, isPrivate = false }));
                Assert.Equal(HttpStatusCode.BadRequest, notARequestPriority.StatusCode);
                // Sending id 200 turns the post into an edit of a request this user does not own,
                // which answers 403.
                var othersRequest = await client.PostAsync("/api/v1/request", Portal.Json(new { id = 200, name = "mine now", productId = 100, priorityId = 51, requestTypeId = 60, isPrivate = false }));
                Assert.Equal(HttpStatusCode.Forbidden, othersRequest.StatusCode);
                // The refusal message sits under the empty key of the Errors object.
                Assert.Equal("You are not allowed to edit this request", (string)(await othersRequest.ReadJson())["Errors"][""][0]);

                // Client() returns a client with no sign-in.
                var guest = await portal.Client().PostAsync("/api/v1/request", Portal.Json(new { name = "x", productId = 100, priorityId = 51, requestTypeId = 60, isPrivate = false }));
                Assert.Equal(HttpStatusCode.Unauthorized, guest.StatusCode);
            }
        }

        [Fact]
        public async Task VoteAndUnvote_AttachAndDetachTheUser()
        {
            using (var portal = new Portal())
            {
                // This account is user 20, the id recorded as owner of its comment reply in the
                // comments test.
                var client = await portal.SignedIn("rita@customer.example", "rita");
                // Both vote and unvote answer 204 with no body, so the effect is checked through a
                // fresh read of request 202.
                Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("/api/v1/request/202/vote", null)).StatusCode);
                Assert.True((bool)(await (await client.GetAsync("/api/v1/request/202")).ReadJson())["IsVoted"]);
                Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("/api/v1/request/202/unvote", null)).StatusCode);
                // Once this user's vote is withdrawn, request 202 still counts one vote from
                // another account.
                Assert.Equal(1, (int)(await (await client.GetAsync("/api/v1/request/202")).ReadJson())["VotesCount"]);
            }
        }

        [Fact]
        public async Task Comments_ListAddEditAndDeleteOnlyWhereAllowed()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                var comments = (JArray)await (await client.GetAsync("/api/v1/request/200/comments")).ReadJson();
                // Request 200 has the two seeded comments 300 and 301, in that order.
                Assert.Equal(new[] { 300, 301 }, comments.Select(c => (int)c["Id"]));

                // A reply names its parent comment; the owner comes from the session, user 20
                // here.
                var reply = await (await client.PostAsync("/api/v1/request/200/comments", Portal.Json(new { description = "thanks", parentId = 300 }))).ReadJson();
                Assert.Equal(20, (int)reply["Owner"]["Id"]);
                // Parent 300 belongs to request 200, so posting it under request 201 answers 400.
                var wrongRequest = await client.PostAsync("/api/v1/request/201/comments", Portal.Json(new { description = "x", parentId = 300 }));
                Assert.Equal(HttpStatusCode.BadRequest, wrongRequest.StatusCode);

                // Comment 300 cannot be edited by this user, while 301 can.
                Assert.Equal(HttpStatusCode.Forbidden, (await client.PutAsync("/api/v1/comment/300", Portal.Json(new { description = "x" }))).StatusCode);
                var edited = await (await client.PutAsync("/api/v1/comment/301", Portal.Json(new { description = "Version 2.1" }))).ReadJson();
                Assert.Equal("Version 2.1", (string)edited["Description"]);
                // Deleting a comment answers 200, unlike attachment deletion, which answers 204.
                Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync("/api/v1/comment/" + reply["Id"])).StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, (await client.DeleteAsync("/api/v1/comment/300")).StatusCode);
                // With the reply deleted, the store holds only the two seeded comments.
                Assert.Equal(2, (await portal.Tracked("comments", "{id}")).Count);
            }
        }

        [Fact]
        public async Task Attachments_UploadDownloadDeleteAndEditorUploads()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                // Request attachments use the form field file, while editor uploads use upload.
                var attachment = await (await client.PostAsync("/api/v1/request/200/attachment", Upload("file", new byte[] { 7, 8, 9 }, "data.bin", "application/octet-stream"))).ReadJson();
                var id = (int)attachment["Id"];
                var download = await client.GetAsync($"/api/v1/request/200/attachment/{id}");
                Assert.Equal(new byte[] { 7, 8, 9 }, await download.Content.ReadAsByteArrayAsync());
                // The file name in Content-Disposition may arrive quoted, hence the Trim.
                Assert.Equal("data.bin", download.Content.Headers.ContentDisposition.FileName.Trim('"'));
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync($"/api/v1/request/200/attachment/{id}/thumbnail")).StatusCode);
                // An attachment is reached only through its own request; the same id under request
                // 202 answers 404.
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/api/v1/request/202/attachment/{id}")).StatusCode);
                // A multipart body with no file part answers 400.
                Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/v1/request/200/attachment", new MultipartFormDataContent { { new StringContent("1"), "x" } })).StatusCode);

                Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/api/v1/request/200/attachment/{id}")).StatusCode);
                // The delete removes the stored attachment, not just its link to the request.
                Assert.Empty(await portal.Tracked("attachments", "{id}", $"id={id}"));

                var editor = await (await client.PostAsync("/api/v1/attachment", Upload("upload", new byte[] { 1 }, "e.png", "image/png"))).ReadJson();
                // The editor upload answers with Uploaded set to 1 and a Url from which the same
                // bytes can be fetched.
                Assert.Equal(1, (int)editor["Uploaded"]);
                Assert.Equal(new byte[] { 1 }, await client.GetByteArrayAsync((string)editor["Url"]));
                var request = await client.GetAsync("/api/v1/request/200");
                Assert.Equal(HttpStatusCode.OK, request.StatusCode);
                // Request 200 still lists only attachment 400: the deleted file is gone and the
                // editor upload is not attached to it.
                Assert.Equal(new[] { 400 }, (await request.ReadJson())["Attachments"].Select(a => (int)a["Id"]));
                // Quick upload answers with script text that calls the editor callback, passing
                // back the CkEditorFuncNum value 7 and a URL under /api/v1/attachment/.
                var quick = await client.PostAsync("/api/v1/attachment/quickupload?CkEditorFuncNum=7", Upload("upload", new byte[] { 2 }, "q.png", "image/png"));
                Assert.Contains("window.parent.CKEDITOR.tools.callFunction(\"7\", \"/api/v1/attachment/", await quick.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task DeleteAttachment_OnlyByTheRequestOwner()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("sam@customer.example", "sam");
                // User 21 does not own request 200 and gets 403.
                Assert.Equal(HttpStatusCode.Forbidden, (await client.DeleteAsync("/api/v1/request/200/attachment/400")).StatusCode);
                var owner = await portal.SignedIn("rita@customer.example", "rita");
                // User 20 also gets 403 when attachment 400 is addressed through request 201
                // instead of request 200.
                Assert.Equal(HttpStatusCode.Forbidden, (await owner.DeleteAsync("/api/v1/request/201/attachment/400")).StatusCode);
                // After both refusals, attachment 400 is still stored.
                Assert.Single(await portal.Tracked("attachments", "{id}", "id=400"));
            }
        }

        [Fact]
        public async Task ProductsAndTheirCustomFields()
        {
            // Process 30 is configured with the fields Internal note and Browser; product 100
            // lists them as Browser, Internal note, so the result does not follow the configured
            // order.
            using (var portal = new Portal(new Dictionary<string, string> { ["customFieldsPerProcess:30"] = "Internal note,Browser" }))
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                var products = (JArray)await (await client.GetAsync("/api/v1/product")).ReadJson();
                // Project 102 is left out of the product list.
                Assert.Equal(new[] { 100, 101 }, products.Select(p => (int)p["Id"]));
                var fields = (JArray)await (await client.GetAsync("/api/v1/product/100/customfields")).ReadJson();
                Assert.Equal(new[] { "Browser", "Internal note" }, fields.Select(f => (string)f["Name"]));
                // A project that is not a product yields an empty list rather than an error.
                Assert.Empty((JArray)await (await client.GetAsync("/api/v1/product/102/customfields")).ReadJson());
            }
        }

        [Fact]
        public async Task PrioritiesRequestTypesAndStatesOfProducts()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                // The priority list is 50 and 51, which is why priority 52 was refused when
                // saving.
                Assert.Equal(new[] { 50, 51 }, ((JArray)await (await client.GetAsync("/api/v1/priority")).ReadJson()).Select(p => (int)p["Id"]));
                Assert.Equal(3, ((JArray)await (await client.GetAsync("/api/v1/requesttype")).ReadJson()).Count);
                var states = (JArray)await (await client.GetAsync("/api/v1/entitystate?productIds=100,101")).ReadJson();
                // The states of products 100 and 101 come back as one list of four names in
                // workflow order.
                Assert.Equal(new[] { "New", "Planned", "In Progress", "Done" }, states.Select(s => (string)s["Name"]));
                // An unknown product id yields an empty list; with no productIds at all, four
                // states come back.
                Assert.Empty((JArray)await (await client.GetAsync("/api/v1/entitystate?productIds=999")).ReadJson());
                Assert.Equal(4, ((JArray)await (await client.GetAsync("/api/v1/entitystate")).ReadJson()).Count);
            }
        }

        [Fact]
        public async Task PublicConfig_WebmasterAndAppHost()
        {
            using (var portal = new Portal())
            {
                // Both config endpoints answer an anonymous client.
                var client = portal.Client();
                Assert.Equal("webmaster@helpdesk.example", (string)(await (await client.GetAsync("/api/v1/config/webmaster")).ReadJson())["web_master"]);
                Assert.Equal("http://127.0.0.1:5100", (string)(await (await client.GetAsync("/api/v1/config/app")).ReadJson())["host"]);
            }
        }

        [Fact]
        public async Task ConfigByToken_ReadAndMergedOnlyWithTheRightToken()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client();
                // Portal.Token guards this endpoint; any other token gets 403 on both read and
                // write.
                Assert.Equal("Help Desk", (string)(await (await client.GetAsync("/api/v1/helpdeskconfig/" + Portal.Token)).ReadJson())["PortalName"]);
                Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync("/api/v1/helpdeskconfig/wrong")).StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, (await client.PostAsync("/api/v1/helpdeskconfig/wrong", Portal.Json(new { portalName = "x" }))).StatusCode);

                // Only two settings are posted, and the next read shows them merged into the
                // existing config.
                Assert.Equal(HttpStatusCode.OK, (await client.PostAsync("/api/v1/helpdeskconfig/" + Portal.Token, Portal.Json(new { portalName = "Acme Desk", isGuestAllowed = true }))).StatusCode);
                var config = await (await client.GetAsync("/api/v1/helpdeskconfig/" + Portal.Token)).ReadJson();
                Assert.Equal("Acme Desk", (string)config["PortalName"]);
                Assert.True((bool)config["IsGuestAllowed"]);
                // Registration stays allowed and the webmaster keeps its earlier value, although
                // neither was in the post.
                Assert.True((bool)config["IsRegistrationAllowed"]);
                Assert.Equal("webmaster@helpdesk.example", (string)config["WebmasterLocation"]);
            }
        }

        [Fact]
        public async Task Logo_DefaultUploadResizedAndServedForAdminsOnly()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("admin", "admin");
                var placeholder = await client.GetAsync("/api/v1/logo");
                // Before any logo is uploaded, an SVG placeholder is served.
                Assert.Equal("image/svg+xml", placeholder.Content.Headers.ContentType.MediaType);

                // An 800 by 100 image is encoded as PNG in memory to serve as the upload.
                var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(800, 100);
                var png = new System.IO.MemoryStream();
                SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, png);
                // The upload answers with the stored file name as a bare JSON string.
                var fileName = (string)await (await client.PostAsync("/api/v1/settings/logo", Upload("logo", png.ToArray(), "logo.png", "image/png"))).ReadJson();
                var stored = SixLabors.ImageSharp.Image.Load(await client.GetByteArrayAsync("/api/v1/logo/" + fileName));
                // The stored logo is 400 by 50: 800 to 400 and 100 to 50, so the 8 to 1 aspect
                // ratio is kept.
                Assert.Equal((400, 50), (stored.Width, stored.Height));
                // The general settings record the new file name as LogoFileName.
                Assert.Equal(fileName, (string)(await (await client.GetAsync("/api/v1/settings/general")).ReadJson())["LogoFileName"]);

                var requester = await portal.SignedIn("rita@customer.example", "rita");
                // A requester uploading a logo gets 403.
                Assert.Equal(HttpStatusCode.Forbidden, (await requester.PostAsync("/api/v1/settings/logo", Upload("logo", png.ToArray(), "logo.png", "image/png"))).StatusCode);
            }
        }

        [Fact]
        public async Task InAppFeedback_GoesToTheTrackerWithTheUsersEmail()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("/api/v1/feedback", Portal.Json(new { text = "Nice" }))).StatusCode);
                // The feedback is stored as exactly one row, carrying the signed-in user's email
                // as fromEmail.
                var feedback = Assert.Single(await portal.Tracked("feedback", "{fromEmail,text}"));
                Assert.Equal("rita@customer.example", (string)feedback["fromEmail"]);
            }
        }

        [Fact]
        public async Task WidgetFeedback_CreatesTheRequestForANewAuthorWithItsFiles()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client();
                // The widget form posts files under the field files, plus author and message as
                // JSON strings in separate parts, all from an anonymous client.
                var form = Upload("files", new byte[] { 5 }, "shot.png", "image/png");
                form.Add(new StringContent("{\"email\":\"nia@customer.example\",\"firstName\":\"Nia\"}"), "author");
                form.Add(new StringContent("{\"name\":\"Offline mode\",\"description\":\"please\",\"productId\":101}"), "message");
                var saved = await (await client.PostAsync("/api/v1/feedback/widget", form)).ReadJson();

                // The saved request's owner carries the author's email, so the author need not be
                // an existing account.
                var request = (await portal.Tracked("requests", "{owner:{owner.email},attachments:attachments.Select({name,mimeType})}", $"id={saved["Id"]}"))[0];
                Assert.Equal("nia@customer.example", (string)request["owner"]["email"]);
                Assert.Equal("image/png", (string)request["attachments"][0]["mimeType"]);

                // An author with no email answers 400.
                var noEmail = new MultipartFormDataContent { { new StringContent("{}"), "author" }, { new StringContent("{\"name\":\"x\"}"), "message" } };
                Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/v1/feedback/widget", noEmail)).StatusCode);
                // A message with no name answers 400 even when the email is present.
                var noTitle = new MultipartFormDataContent { { new StringContent("{\"email\":\"a@b.example\"}"), "author" }, { new StringContent("{}"), "message" } };
                Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsync("/api/v1/feedback/widget", noTitle)).StatusCode);
            }
        }

        [Fact]
        public async Task TopIdeas_OfAProductSearchedAndOrderedByVotes()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client();
                var ideas = (JArray)await (await client.GetAsync("/api/v1/feedback/top/100")).ReadJson();
                // Only request 200 comes back for product 100.
                Assert.Equal(new[] { 200 }, ideas.Select(i => (int)i["Id"]));
                // The search term carries an encoded double quote and gives an empty list rather
                // than an error.
                Assert.Empty((JArray)await (await client.GetAsync("/api/v1/feedback/top/101?search=nothing%22like")).ReadJson());
                // The upper-case term DARK still finds request 202 of product 101.
                Assert.Equal(new[] { 202 }, ((JArray)await (await client.GetAsync("/api/v1/feedback/top/101?search=DARK")).ReadJson()).Select(i => (int)i["Id"]));
            }
        }

        [Fact]
        public async Task Profile_SavesOwnNamesNotTheEmailOfARequester_AndTheAvatar()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                // The posted email is ignored for a requester, and the answer keeps the old one.
                var saved = await (await client.PostAsync("/api/v1/profile", Portal.Json(new { firstName = "Rita", lastName = "Ray", email = "other@x.example", password = "" }))).ReadJson();
                Assert.Equal("rita@customer.example", (string)saved["Email"]);
                // The status userName joins the saved first and last names with a space.
                Assert.Equal("Rita Ray", (string)(await (await client.GetAsync("/Auth/Status")).ReadJson())["userName"]);
                // Signing in again with the old password shows that the empty password left it
                // unchanged.
                await portal.SignedIn("rita@customer.example", "rita");

                var avatar = Upload("image", new byte[] { 9, 9 }, "me.png", "image/png");
                // A Width form value is sent alongside the image part.
                avatar.Add(new StringContent("1"), "Width");
                Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("/api/v1/profile/avatar", avatar)).StatusCode);
                // The avatar is served for user 20 with the same bytes as uploaded.
                Assert.Equal(new byte[] { 9, 9 }, await client.GetByteArrayAsync("/api/v1/user/20/avatar"));
            }
        }

        [Fact]
        public async Task RequesterActivation_ChecksTheLinkThenSavesAndSignsIn()
        {
            using (var portal = new Portal())
            {
                var helper = new Services.Implementation.RequesterActivationHelper();
                // The token is base64 of an email joined to a value with a colon; the date is
                // base64 of a sortable timestamp one day ahead.
                var token = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("sam@customer.example:x"));
                var date = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(System.DateTime.UtcNow.AddDays(1).ToString("s")));
                // Token and date are URL-encoded because base64 may hold plus, slash and equals
                // signs; valid is the helper's validation value for that exact pair.
                var link = $"token={WebUtility.UrlEncode(token)}&date={WebUtility.UrlEncode(date)}&valid={helper.GetValidationParameter(token, date)}";
                var client = portal.Client();

                // Reading the link resolves it to user 21.
                Assert.Equal(21, (int)(await (await client.GetAsync("/api/v1/profile/activate?" + link)).ReadJson())["Id"]);
                // A valid link for user 21 cannot activate user 20 and answers 403.
                var otherUser = await client.PostAsync("/api/v1/profile/activate/20?" + link, Portal.Json(new { firstName = "S", password = "pw" }));
                Assert.Equal(HttpStatusCode.Forbidden, otherUser.StatusCode);
                // Prefixing the validation value with 0 breaks it, which answers 403.
                var badLink = await client.PostAsync("/api/v1/profile/activate/21?" + link.Replace("valid=", "valid=0"), Portal.Json(new { firstName = "S", password = "pw" }));
                Assert.Equal(HttpStatusCode.Forbidden, badLink.StatusCode);

                // Activation saves the names and password, answers with the user's email, and
                // leaves this client signed in, as the status call shows.
                var activated = await (await client.PostAsync("/api/v1/profile/activate/21?" + link, Portal.Json(new { firstName = "Samuel", lastName = "Smith", password = "pw" }))).ReadJson();
                Assert.Equal("sam@customer.example", (string)activated["Email"]);
                Assert.Equal("Samuel Smith", (string)(await (await client.GetAsync("/Auth/Status")).ReadJson())["userName"]);
                // Signing in succeeds with the new password pw.
                await portal.SignedIn("sam@customer.example", "pw");

                // The avatar upload answers 403 without the link, 403 with the link for another
                // user id, and 204 only for user 21 with its own link.
                Assert.Equal(HttpStatusCode.Forbidden, (await portal.Client().PostAsync("/api/v1/profile/activate/21/avatar", Upload("image", new byte[] { 5 }, "a.png", "image/png"))).StatusCode);
                Assert.Equal(HttpStatusCode.Forbidden, (await portal.Client().PostAsync("/api/v1/profile/activate/20/avatar?" + link, Upload("image", new byte[] { 5 }, "a.png", "image/png"))).StatusCode);
                Assert.Equal(HttpStatusCode.NoContent, (await portal.Client().PostAsync("/api/v1/profile/activate/21/avatar?" + link, Upload("image", new byte[] { 5 }, "a.png", "image/png"))).StatusCode);
                // The activation avatar is then served for user 21.
                Assert.Equal(new byte[] { 5 }, await client.GetByteArrayAsync("/api/v1/user/21/avatar"));
            }
        }

        [Fact]
        public async Task SystemSettings_ProcessesGeneralSettingsAndProducts()
        {
            using (var portal = new Portal())
            {
                var admin = await portal.SignedIn("admin", "admin");
                var processes = (JArray)await (await admin.GetAsync("/api/v1/settings")).ReadJson();
                var support = Assert.Single(processes);
                // The single process has three custom fields, two available and one not; sorting
                // the flags makes the check independent of field order.
                Assert.Equal(new[] { true, true, false }, support["CustomFields"].Select(f => (bool)f["IsAvailable"]).OrderByDescending(a => a));

                // These general settings are posted in full, and the next read shows the new
                // webmaster value.
                var general = new { isGlobal = false, isGuestAllowed = true, isRegistrationAllowed = false, webmasterLocation = "desk@x.example", portalName = "Desk" };
                Assert.Equal(HttpStatusCode.OK, (await admin.PostAsync("/api/v1/settings/general", Portal.Json(general))).StatusCode);
                Assert.Equal("desk@x.example", (string)(await (await admin.GetAsync("/api/v1/settings/general")).ReadJson())["WebmasterLocation"]);

                // Process 30 is posted with project 102 marked as a product and only Internal note
                // available.
                var settings = new[] { new { id = 30, projects = new[] { new { id = 102, isProduct = true } }, customFields = new[] { new { name = "Internal note", isAvailable = true } } } };
                Assert.Equal(HttpStatusCode.NoContent, (await admin.PostAsync("/api/v1/settings/process", Portal.Json(settings))).StatusCode);
                // Project 102 is now stored as a product.
                Assert.True((bool)(await portal.Tracked("projects", "{isProduct}", "id=102"))[0]["isProduct"]);
                var fields = (JArray)await (await admin.GetAsync("/api/v1/product/100/customfields")).ReadJson();
                // Product 100 now lists only Internal note, where before it listed two fields.
                Assert.Equal(new[] { "Internal note" }, fields.Select(f => (string)f["Name"]));

                var requester = await portal.SignedIn("rita@customer.example", "rita");
                // A requester reading the settings gets 403.
                Assert.Equal(HttpStatusCode.Forbidden, (await requester.GetAsync("/api/v1/settings")).StatusCode);
            }
        }

        [Fact]
        public async Task Status_AnswersNoContent()
        {
            using (var portal = new Portal())
            {
                // The status endpoint answers 204 to an anonymous client.
                Assert.Equal(HttpStatusCode.NoContent, (await portal.Client().GetAsync("/api/v1/status")).StatusCode);
            }
        }
    }
}
