using System;
using System.IO;
using System.Linq;
using AirShare.Pages.Controls;
using Bunit;
using Xunit;

namespace AirShare.Tests
{
    public class UsersTests : PageTest
    {
        private static void Fill(IRenderedComponent<UserManager> cut, params string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    cut.FindAll("input.form-control")[i].Change(values[i]);
                }
            }
        }

        [Fact]
        public void FirstVisitLandsOnUsersWhereTheNewAdminPasswordReplacesTheDefault()
        {
            Render<Signin>();
            Assert.Equal("http://localhost/users", Nav.Uri);

            var cut = Render<UserManager>();
            Assert.Contains("Default Admin User Name is 'admin'", cut.Markup);
            Fill(cut, "newsecret", "newsecret");
            cut.Find("input[value=Add]").Click();

            Assert.Null(Core.Auth("admin", "pass"));
            Assert.Equal(UserLevel.root, Core.Auth("admin", "newsecret").Lvl);
            Assert.False(Core.LoadDataFile<AuthDetails>("users.json").IsDefault);
            WaitUntil(() => Nav.Uri == "http://localhost/");
        }

        [Fact]
        public void SignInShowsTheMessageOnAWrongPasswordThenSetsTheCookieAndGoesOn()
        {
            Core.Authdetails.IsDefault = false;
            User usr = Core.AddUser("alice", "alicepass", UserLevel.friend, "", "", "");
            Nav.NavigateTo("/?explorer?%2Ftmp");
            var cut = Render<Signin>();

            cut.Find("input[name=name]").Change("alice");
            cut.Find("input[name=pass]").Change("wrong");
            cut.Find("input[value='Sign in']").Click();
            Assert.Contains("Wrong user name / password", cut.Markup);

            cut.Find("input[name=pass]").Change("alicepass");
            cut.Find("input[value='Sign in']").Click();
            Assert.Equal(usr.Token(0), JSInterop.VerifyInvoke("SetCookie").Arguments[1]);
            Assert.Equal("http://localhost/explorer?%2Ftmp", Nav.Uri);

            // A link whose query names an outside address stays in the app
            Nav.NavigateTo("/?https://example.com/");
            cut = Render<Signin>();
            cut.Find("input[name=name]").Change("alice");
            cut.Find("input[name=pass]").Change("alicepass");
            cut.Find("input[value='Sign in']").Click();
            Assert.StartsWith("http://localhost/", Nav.Uri);
        }

        [Fact]
        public void AValidCookieSkipsTheSignInForm()
        {
            SignedIn("bob", UserLevel.guest);
            Render<Signin>();
            Assert.Equal("http://localhost/explorer?/--", Nav.Uri);
        }

        [Fact]
        public void TheAdminAddsAFriendAndAGuestThatAreListedAndRemovesTheGuest()
        {
            Core.Authdetails.IsDefault = false;
            var cut = Render<UserManager>();
            cut.Find("textarea").Change("/srv/music\n/srv/films");
            Fill(cut, "admin", "pass", "friend1", "friendpass", "friendpass");
            cut.Find("input[value=Add]").Click();
            Assert.Contains("Success adding friend1 as friend", cut.Markup);
            cut.Find("select").Change("guest");
            Fill(cut, null, null, "guest1", "guestpass", "guestpass");
            cut.Find("input[value=Add]").Click();

            var rows = cut.FindAll("table.table > tbody > tr").Select(r => r.TextContent).ToList();
            Assert.Contains(rows, r => r.StartsWith("friend1friend/srv/musicRead/srv/filmsRead"));
            Assert.Contains(rows, r => r.StartsWith("guest1guest"));
            Assert.NotNull(Core.Auth("friend1", "friendpass"));
            Assert.NotNull(Core.Auth("guest1", "guestpass"));

            cut.FindAll("table.table > tbody > tr").First(r => r.TextContent.StartsWith("guest1")).QuerySelector("button").Click();
            Assert.Contains("Success Removing guest1", cut.Markup);
            Assert.Null(Core.Auth("guest1", "guestpass"));
            Assert.DoesNotContain("guest1guest", cut.Find("table.table").TextContent);
        }

        [Theory]
        [InlineData("admin", "pass", "x", "abcdef", "abcdef", "User name too short")]
        [InlineData("admin", "pass", "carol", "abc", "abc", "Password too short")]
        [InlineData("admin", "pass", "carol", "abcdef", "abcdeg", "Two Passwords doesn't match")]
        [InlineData("admin", "wrong", "carol", "abcdef", "abcdef", "Wrong admin user name / password")]
        [InlineData("friend2", "password1", "carol", "abcdef", "abcdef", "You are not the admin")]
        public void EachUserManagerMistakeShowsItsMessageAndAddsNoOne(string admin, string pass, string name, string newPass, string newPass2, string message)
        {
            Core.AddUser("friend2", "password1", UserLevel.friend, "", "", "");
            Core.Authdetails.IsDefault = false;
            var cut = Render<UserManager>();
            Fill(cut, admin, pass, name, newPass, newPass2);
            cut.Find("input[value=Add]").Click();
            Assert.Equal(message, cut.Find("h2").TextContent.Trim());
            Assert.DoesNotContain(Core.GetUsers(), u => u.Name == name);
        }

        [Fact]
        public void TheAdminCannotRemoveThemself()
        {
            Core.Authdetails.IsDefault = false;
            var cut = Render<UserManager>();
            Fill(cut, "admin", "pass");
            cut.Find("table.table button").Click();
            Assert.Contains("You can't remove yourself", cut.Markup);
            Assert.NotNull(Core.Auth("admin", "pass"));
        }

        [Fact]
        public void SignOutErasesTheCookieAndTheExplorerThenAsksToSignInAgain()
        {
            Render<Signout>();
            Assert.Equal("ut", JSInterop.VerifyInvoke("EraseCookie").Arguments[0]);
            Assert.Equal("http://localhost/", Nav.Uri);

            Nav.NavigateTo("explorer?%2F--");
            Render<Explorer>();
            Assert.Equal("http://localhost/?explorer?%2F--", Nav.Uri);
        }

        [Fact]
        public void ATokenLastsOneToTwoDaysAndEndsWithAPasswordChangeOrRemoval()
        {
            User usr = Core.AddUser("dave", "davepass", UserLevel.guest, "", "", "");
            Assert.Same(usr, Core.AuthToken(usr.Token(0)));
            Assert.Same(usr, Core.AuthToken(usr.Token(1)));
            Assert.Null(Core.AuthToken(usr.Token(2)));
            Assert.Null(Core.Auth("dave", ""));
            Assert.Null(Core.Auth("nobody", "davepass"));

            User changed = Core.AddUser("dave", "otherpass", UserLevel.guest, "", "", "");
            Assert.Null(Core.AuthToken(usr.Token(0)));
            Core.RemoveUser("dave");
            Assert.Null(Core.AuthToken(changed.Token(0)));
            Assert.DoesNotContain("otherpass", File.ReadAllText(Path.Combine(Core.DataDir, "users.json")));
        }

        [Fact]
        public void PermissionsFollowTheLevelAndTheLongestAllowedPath()
        {
            string shared = Core.GetAirSharedDir();
            User root = Core.AddUser("r", "password1", UserLevel.root, "", "", "");
            User none = Core.AddUser("n", "password1", UserLevel.none, "", "", "");
            User guest = Core.AddUser("g", "password1", UserLevel.guest, "/srv", "", "");
            User friend = Core.AddUser("f", "password1", UserLevel.friend, "/srv/a", "", "/srv");

            Assert.True(root.Validate("/etc", FSPermission.Full));
            Assert.False(none.Validate("/--", FSPermission.Read));
            Assert.True(guest.Validate("/--", FSPermission.Read));
            Assert.True(guest.Validate(Path.Combine(shared, "x"), FSPermission.Read));
            Assert.False(guest.Validate(shared, FSPermission.Write));
            Assert.False(guest.Validate("/srv", FSPermission.Read));

            Assert.True(friend.Validate("/srv/b", FSPermission.Excecute));
            Assert.True(friend.Validate("/srv/a/c", FSPermission.Read));
            Assert.False(friend.Validate("/srv/a/c", FSPermission.Write));
            Assert.True(friend.Validate("/srv/ab", FSPermission.Write));
            Assert.True(friend.Validate("?text?/srv/a", FSPermission.Read));
            Assert.False(friend.Validate("/srv/../etc", FSPermission.Read));
            Assert.False(friend.Validate("/srvx", FSPermission.Read));
        }
    }
}
