/*
 * Drives the WebDAV module over HTTP through the shared site fixture and checks the status codes,
 * headers and XML or text bodies that come back. Every request goes through SiteFixture.Send,
 * whose optional arguments set the method, path, body, Depth, credentials and one extra header.
 * SiteFixture.Text reads a response body as a string. Because one fixture serves every test in the
 * class, tests that write items use fresh GUID names, and the color test works under its own user.
 * The log test reads the file the site appends to under App_Data.
 */
using System;
using System.IO;
using System.Linq;
using ZallaLio.Tests;
using Xunit;

namespace ZallaLio.WebDAV.Tests
{
    /// <summary>
    /// The WebDAV module as web/run serves it.
    /// </summary>
    public class ServedSiteTests : IClassFixture<SiteFixture>
    {
        /// <summary>
        /// A PROPPATCH body that sets the calendar-color property; string.Format puts the color in
        /// place of {0}.
        /// </summary>
        private const string PropPatchColor = "<?xml version=\"1.0\"?><D:propertyupdate xmlns:D=\"DAV:\" xmlns:A=\"http://apple.com/ns/ical/\"><D:set><D:prop><A:calendar-color>{0}</A:calendar-color></D:prop></D:set></D:propertyupdate>";
        /// <summary>
        /// xUnit builds this fixture once and hands the same instance to every test in the class,
        /// so state written by one test can be seen by the others.
        /// </summary>
        private readonly SiteFixture site;

        public ServedSiteTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void BasicAuthentication()
        {
            // Three ways to fail sign-in: no user at all, the default user with a wrong password,
            // and a user name with no matching account.
            foreach (var denied in new[] { site.Send("PROPFIND", "WebDAV/", user: null), site.Send("PROPFIND", "WebDAV/", password: "wrong"), site.Send("PROPFIND", "WebDAV/", user: "bob@example.com") })
            {
                Assert.Equal(401, (int)denied.StatusCode);
                // Each rejection must carry exactly one Basic challenge header.
                Assert.Equal("Basic realm=\"\"", denied.Headers.WwwAuthenticate.Single().ToString());
            }
            Assert.Equal(207, (int)site.Send("PROPFIND", "WebDAV/").StatusCode);
            // A domain-style name with a backslash before the user part is also expected to be
            // accepted.
            Assert.Equal(207, (int)site.Send("PROPFIND", "WebDAV/", user: "example.com\\alice").StatusCode);
        }

        [Fact]
        public void OptionsGivesAllowAndDav()
        {
            var response = site.Send("OPTIONS", "WebDAV/");
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Contains("PROPFIND", response.Content.Headers.Allow);
            Assert.Contains("REPORT", response.Content.Headers.Allow);
            Assert.DoesNotContain("POST", response.Content.Headers.Allow);
            // The DAV header must list exactly these classes, in this order, as one header value.
            Assert.Equal("1, access-control, addressbook, calendar-access", response.Headers.GetValues("DAV").Single());
        }

        [Fact]
        public void Discovery()
        {
            // Depth 1 with no body is expected to list the root and its calendar and address book
            // children with their default properties.
            string depth1 = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", depth: "1"));
            Assert.Contains("<D:href>/WebDAV/</D:href>", depth1);
            Assert.Contains("<D:href>/WebDAV/cal/</D:href>", depth1);
            Assert.Contains("<D:displayname>My Calendar</D:displayname>", depth1);
            // The color value itself is not fixed here; only the Apple iCal namespace and the
            // leading # are checked.
            Assert.Contains("calendar-color xmlns:A=\"http://apple.com/ns/ical/\">#", depth1);
            Assert.Contains("<D:href>/WebDAV/ab/</D:href>", depth1);

            // Depth 0 with an explicit prop list returns the root only. getetag has no value on
            // the root, so it comes back in a 404 propstat.
            string depth0 = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:prop><D:displayname/><D:getetag/></D:prop></D:propfind>", depth: "0"));
            Assert.DoesNotContain("/WebDAV/cal/", depth0);
            Assert.Contains("<D:displayname>alice@example.com</D:displayname>", depth0);
            Assert.Contains("404 Not Found", depth0);

            // A propname request returns property names as empty elements, with no values.
            string names = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:propname/></D:propfind>", depth: "0"));
            Assert.Contains("<D:displayname />", names);
            Assert.DoesNotContain("alice@example.com", names);

            // The two well-known paths and the application root must all answer discovery with the
            // principal and both home sets.
            foreach (string path in new[] { ".well-known/caldav", ".well-known/carddav", "" })
            {
                string discovery = SiteFixture.Text(site.Send("PROPFIND", path, "<D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>"));
                Assert.Contains("<D:current-user-principal>", discovery);
                Assert.Contains("<C:calendar-home-set xmlns:C=\"urn:ietf:params:xml:ns:caldav\">", discovery);
                Assert.Contains("<B:addressbook-home-set xmlns:B=\"urn:ietf:params:xml:ns:carddav\">", discovery);
            }
        }

        [Fact]
        public void PropPatchStoresCalendarColor()
        {
            // The color is written under carol's account so the default user's listing is left
            // alone.
            var patched = site.Send("PROPPATCH", "WebDAV/", string.Format(PropPatchColor, "#ff0000"), user: "carol@example.com", password: "carol");
            Assert.Equal(207, (int)patched.StatusCode);
            Assert.Contains("calendar-color", SiteFixture.Text(patched));
            string listing = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", depth: "1", user: "carol@example.com", password: "carol"));
            Assert.Contains(">#ff0000</A:calendar-color>", listing);

            // Removes the XML declaration from the formatted body and puts in its place a DOCTYPE
            // that defines an entity used as the color. The request is expected to be refused with
            // 400.
            string withDtd = "<!DOCTYPE D:propertyupdate [<!ENTITY green \"#00ff00\">]>" + string.Format(PropPatchColor, "&green;").Substring("<?xml version=\"1.0\"?>".Length);
            Assert.Equal(400, (int)site.Send("PROPPATCH", "WebDAV/", withDtd, user: "carol@example.com", password: "carol").StatusCode);
            // After the refused request, the color stored earlier must still be #ff0000, so
            // nothing from the entity was written.
            Assert.Contains(">#ff0000</A:calendar-color>", SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", depth: "1", user: "carol@example.com", password: "carol")));
        }

        [Fact]
        public void ErrorsAndLog()
        {
            // A propfind element with no child is rejected with 400, as is one with an unknown
            // child.
            Assert.Equal(400, (int)site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"/>").StatusCode);
            Assert.Equal(400, (int)site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:bogus/></D:propfind>").StatusCode);
            // MKCOL is expected to fail with 400, yet it must still reach the log, as the check on
            // the log text shows.
            Assert.Equal(400, (int)site.Send("MKCOL", "WebDAV/").StatusCode);
            Assert.Equal(404, (int)site.Send("PROPFIND", "WebDAV/unknown/").StatusCode);
            // A marker header whose value is expected to appear in the log as name=value.
            Assert.Equal(200, (int)site.Send("OPTIONS", "WebDAV/", header: "X-Log-Mark", headerValue: "w7-mark").StatusCode);

            string log = File.ReadAllText(Path.Combine(site.SiteDir, "App_Data", "webdav.log"));
            Assert.Contains("Method: MKCOL, Path: /WebDAV/", log);
            Assert.Contains("X-Log-Mark=w7-mark", log);
            Assert.Contains("Response (Code 404)", log);
            // Request headers are logged, but the Authorization header must not be among them.
            Assert.DoesNotContain("Authorization", log);
        }

        [Fact]
        public void PutGetDeleteItems()
        {
            // A fresh name for each run keeps this item apart from items that other tests or
            // earlier runs left behind.
            string item = "WebDAV/cal/" + Guid.NewGuid().ToString("N") + ".ics";
            string text = "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Meeting\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n";
            Assert.Equal(201, (int)site.Send("PUT", item, text, contentType: "text/calendar").StatusCode);
            var got = site.Send("GET", item);
            Assert.Equal(200, (int)got.StatusCode);
            Assert.Equal(text, SiteFixture.Text(got));
            Assert.Equal(200, (int)site.Send("HEAD", item).StatusCode);
            // The item already exists, so If-None-Exists must fail with 412. An If-Exists with an
            // ETag that does not match must fail too.
            Assert.Equal(412, (int)site.Send("PUT", item, "changed", header: "If-None-Exists", headerValue: "T").StatusCode);
            Assert.Equal(412, (int)site.Send("PUT", item, "changed", header: "If-Exists", headerValue: "\"other\"").StatusCode);
            // Neither rejected PUT may have changed the stored text.
            Assert.Equal(text, SiteFixture.Text(site.Send("GET", item)));
            // Passing back the ETag from the earlier GET lets the overwrite through with 204.
            Assert.Equal(204, (int)site.Send("PUT", item, text, header: "If-Exists", headerValue: got.Headers.ETag.ToString()).StatusCode);
            Assert.Equal(204, (int)site.Send("DELETE", item).StatusCode);
            Assert.Equal(404, (int)site.Send("GET", item).StatusCode);
            // A second DELETE of the same item gives 404.
            Assert.Equal(404, (int)site.Send("DELETE", item).StatusCode);
        }

        [Fact]
        public void Reports()
        {
            // One run id is used as the prefix for four items: a.ics, b.ics, a.vcf and b.vcf.
            string run = Guid.NewGuid().ToString("N");
            foreach (string name in new[] { "a", "b" })
            {
                site.Send("PUT", "WebDAV/cal/" + run + name + ".ics", "BEGIN:VCALENDAR\r\nSUMMARY:cal-" + run + name + "\r\nEND:VCALENDAR\r\n");
                site.Send("PUT", "WebDAV/ab/" + run + name + ".vcf", "BEGIN:VCARD\r\nFN:card-" + run + name + "\r\nEND:VCARD\r\n");
            }
            // calendar-multiget asks for b.ics only, so a.ics must not appear in the answer.
            string calMultiget = SiteFixture.Text(site.Send("REPORT", "WebDAV/cal/", "<C:calendar-multiget xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:prop><D:getetag/><C:calendar-data/></D:prop><D:href>/WebDAV/cal/" + run + "b.ics</D:href></C:calendar-multiget>", depth: "1"));
            Assert.Contains("<D:href>/WebDAV/cal/" + run + "b.ics</D:href>", calMultiget);
            Assert.Contains("cal-" + run + "b", calMultiget);
            Assert.Contains("<D:getetag>\"", calMultiget);
            Assert.DoesNotContain(run + "a", calMultiget);

            string abMultiget = SiteFixture.Text(site.Send("REPORT", "WebDAV/ab/", "<B:addressbook-multiget xmlns:D=\"DAV:\" xmlns:B=\"urn:ietf:params:xml:ns:carddav\"><D:prop><D:getetag/><B:address-data/></D:prop><D:href>/WebDAV/ab/" + run + "a.vcf</D:href><D:href>/WebDAV/ab/" + run + "b.vcf</D:href></B:addressbook-multiget>", depth: "1"));
            Assert.Contains("card-" + run + "a", abMultiget);
            Assert.Contains("card-" + run + "b", abMultiget);
            Assert.Contains("<D:getetag>\"", abMultiget);

            // calendar-query asks for getetag only. Both events must match, and no calendar-data
            // may be returned.
            var calQuery = site.Send("REPORT", "WebDAV/cal/", "<C:calendar-query xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:prop><D:getetag/></D:prop><C:filter><C:comp-filter name=\"VCALENDAR\"><C:comp-filter name=\"VEVENT\"/></C:comp-filter></C:filter></C:calendar-query>", depth: "1");
            Assert.Equal(207, (int)calQuery.StatusCode);
            Assert.Contains(run + "a.ics", SiteFixture.Text(calQuery));
            Assert.Contains(run + "b.ics", SiteFixture.Text(calQuery));
            Assert.DoesNotContain("calendar-data", SiteFixture.Text(calQuery));

            // An empty filter with nresults 1 must cut the result down to one response.
            var abQuery = site.Send("REPORT", "WebDAV/ab/", "<B:addressbook-query xmlns:D=\"DAV:\" xmlns:B=\"urn:ietf:params:xml:ns:carddav\"><D:prop><D:getetag/></D:prop><B:filter/><B:limit><B:nresults>1</B:nresults></B:limit></B:addressbook-query>", depth: "1");
            Assert.Equal(207, (int)abQuery.StatusCode);
            // Splitting on the response tag and skipping the text before the first tag leaves one
            // piece per response. With a limit of 1, one piece remains.
            Assert.Single(SiteFixture.Text(abQuery).Split(new[] { "<D:response>" }, StringSplitOptions.None).Skip(1));
            // free-busy-query is expected to be refused with 400.
            Assert.Equal(400, (int)site.Send("REPORT", "WebDAV/cal/", "<C:free-busy-query xmlns:C=\"urn:ietf:params:xml:ns:caldav\"/>").StatusCode);
        }
    }
}
