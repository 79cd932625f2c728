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
        private const string PropPatchColor = "<?xml version=\"1.0\"?><D:propertyupdate xmlns:D=\"DAV:\" xmlns:A=\"http://apple.com/ns/ical/\"><D:set><D:prop><A:calendar-color>{0}</A:calendar-color></D:prop></D:set></D:propertyupdate>";
        private readonly SiteFixture site;

        public ServedSiteTests(SiteFixture site)
        {
            this.site = site;
        }

        [Fact]
        public void W1_BasicAuthentication()
        {
            foreach (var denied in new[] { site.Send("PROPFIND", "WebDAV/", user: null), site.Send("PROPFIND", "WebDAV/", password: "wrong"), site.Send("PROPFIND", "WebDAV/", user: "bob@example.com") })
            {
                Assert.Equal(401, (int)denied.StatusCode);
                Assert.Equal("Basic realm=\"\"", denied.Headers.WwwAuthenticate.Single().ToString());
            }
            Assert.Equal(207, (int)site.Send("PROPFIND", "WebDAV/").StatusCode);
            Assert.Equal(207, (int)site.Send("PROPFIND", "WebDAV/", user: "example.com\\alice").StatusCode);
        }

        [Fact]
        public void W2_OptionsGivesAllowAndDav()
        {
            var response = site.Send("OPTIONS", "WebDAV/");
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Contains("PROPFIND", response.Content.Headers.Allow);
            Assert.Contains("REPORT", response.Content.Headers.Allow);
            Assert.Equal("1, access-control, addressbook, calendar-access", response.Headers.GetValues("DAV").Single());
        }

        [Fact]
        public void W3_Discovery()
        {
            string depth1 = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", depth: "1"));
            Assert.Contains("<D:href>/WebDAV/</D:href>", depth1);
            Assert.Contains("<D:href>/WebDAV/cal/</D:href>", depth1);
            Assert.Contains("<D:displayname>My Calendar</D:displayname>", depth1);
            Assert.Contains("calendar-color xmlns:A=\"http://apple.com/ns/ical/\">#", depth1);
            Assert.Contains("<D:href>/WebDAV/ab/</D:href>", depth1);

            string depth0 = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:prop><D:displayname/><D:getetag/></D:prop></D:propfind>", depth: "0"));
            Assert.DoesNotContain("/WebDAV/cal/", depth0);
            Assert.Contains("<D:displayname>alice@example.com</D:displayname>", depth0);
            Assert.Contains("404 Not Found", depth0);

            string names = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:propname/></D:propfind>", depth: "0"));
            Assert.Contains("<D:displayname />", names);
            Assert.DoesNotContain("alice@example.com", names);

            foreach (string path in new[] { ".well-known/caldav", ".well-known/carddav", "" })
            {
                string discovery = SiteFixture.Text(site.Send("PROPFIND", path, "<D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>"));
                Assert.Contains("<D:current-user-principal>", discovery);
                Assert.Contains("<C:calendar-home-set xmlns:C=\"urn:ietf:params:xml:ns:caldav\">", discovery);
                Assert.Contains("<B:addressbook-home-set xmlns:B=\"urn:ietf:params:xml:ns:carddav\">", discovery);
            }
        }

        [Fact]
        public void W4_PropPatchStoresCalendarColor()
        {
            var patched = site.Send("PROPPATCH", "WebDAV/", string.Format(PropPatchColor, "#ff0000"), user: "carol@example.com", password: "carol");
            Assert.Equal(207, (int)patched.StatusCode);
            Assert.Contains("calendar-color", SiteFixture.Text(patched));
            string listing = SiteFixture.Text(site.Send("PROPFIND", "WebDAV/", depth: "1", user: "carol@example.com", password: "carol"));
            Assert.Contains(">#ff0000</A:calendar-color>", listing);
        }

        [Fact]
        public void W7_ErrorsAndLog()
        {
            Assert.Equal(400, (int)site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"/>").StatusCode);
            Assert.Equal(400, (int)site.Send("PROPFIND", "WebDAV/", "<D:propfind xmlns:D=\"DAV:\"><D:bogus/></D:propfind>").StatusCode);
            Assert.Equal(400, (int)site.Send("MKCOL", "WebDAV/").StatusCode);
            Assert.Equal(404, (int)site.Send("PROPFIND", "WebDAV/unknown/").StatusCode);
            Assert.Equal(200, (int)site.Send("OPTIONS", "WebDAV/", header: "X-Log-Mark", headerValue: "w7-mark").StatusCode);

            string log = File.ReadAllText(Path.Combine(site.SiteDir, "App_Data", "webdav.log"));
            Assert.Contains("Method: MKCOL, Path: /WebDAV/", log);
            Assert.Contains("X-Log-Mark=w7-mark", log);
            Assert.Contains("Response (Code 404)", log);
            Assert.DoesNotContain("Authorization", log);
        }
    }
}
