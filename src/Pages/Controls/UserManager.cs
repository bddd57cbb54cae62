/*
 * User administration page at /users. Add and Remove each re-check the admin name and password
 * typed into the form through Core.Auth and require a root user. They then call Core.AddUser or
 * Core.RemoveUser and report the outcome in msg. While Core.Authdetails.IsDefault holds,
 * OnInitialized prefills the default admin credentials and the root level, and the render hides
 * those fields so only a new password is asked for. The form fields are bound by the render tree
 * in the other half of the class.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;

namespace AirShare.Pages.Controls
{
    [Route("/users")]
    public partial class UserManager : ComponentBase
    {
        private string msg { get; set; }
        private string TxtName { get; set; }
        private string TxtPass { get; set; }
        private string TxtNewName { get; set; }
        private string TxtNewPass { get; set; }
        private string TxtNewPass2 { get; set; }

        /// <summary>
        /// True only when the page opened while default credentials were in force; it hides the
        /// admin fields and makes a successful root add reload the site.
        /// </summary>
        private bool IsDefault { get; set; }
        protected override void OnInitialized()
        {
            base.OnInitialized();
            if (Core.Authdetails.IsDefault)
            {
                msg = "Default Admin User Name is 'admin' password is 'pass' . They are entered. Type in your new password now ";
                TxtName = "admin";
                TxtPass = "pass";
                TxtNewName = "admin";
                Perm = "root";
                IsDefault = true;
            }
        }
        public async void Add()
        {
            // Validation order: the new name needs at least 2 characters, the new password at
            // least 6, and both password entries must match. The first failure sets msg and
            // returns without touching any user.
            bool ChangeUrl = false;
            if (TxtNewName == null || TxtNewName.Length < 2)
            {
                msg = "User name too short";
                return;
            }
            if (TxtNewPass == null || TxtNewPass.Length < 6)
            {
                msg = "Password too short";
                return;
            }
            if (TxtNewPass2 != TxtNewPass)
            {
                msg = "Two Passwords doesn't match ";
                return;
            }
            // The admin credentials are checked again on every call; a null result is treated as a
            // wrong name or password.
            User user = Core.Auth(TxtName, TxtPass);
            if (user != null)
            {
                if (user.Lvl == UserLevel.root)
                {
                    UserLevel newlevel;
                    // Guest and root clear the typed path lists, friend keeps them as entered, and
                    // any other value aborts with an error message.
                    switch (Perm)
                    {
                        
                        case "guest":
                            newlevel = UserLevel.guest;
                            TxtPathsR = "";
                            TxtPathsRW = "";
                            TxtPathsRWX = "";
                            break;
                        case "friend":
                            newlevel = UserLevel.friend;
                            break;
                        case "root":
                            newlevel = UserLevel.root;
                            TxtPathsR = "";
                            TxtPathsRW = "";
                            // Root gets two full-access lines: a slash, then a slash followed by a
                            // backslash.
                            TxtPathsRWX = "/\n/\\";

                            if (this.IsDefault) ChangeUrl = true;
                            // Any root add clears the default-credentials flag, not only the first
                            // one.
                            Core.Authdetails.IsDefault = false;
                            break;
                        default:
                            msg = "Permission Level " + Perm + " is not valid";
                            StateHasChanged();
                            return;
                    }
                    //Promote taking existing users into root level
                    if (user.Name == TxtNewName) newlevel = UserLevel.root;

                    // On success the new user's name and level are reported, and every input
                    // except the admin credentials is cleared.
                    User useradded =Core.AddUser(TxtNewName, TxtNewPass, newlevel, TxtPathsR, TxtPathsRW, TxtPathsRWX);
                    msg =string.Format("Success adding {0} as {1} ", useradded.Name, useradded.Lvl);
                    TxtNewName = "";
                    TxtNewPass = "";
                    TxtNewPass2 = "";
                    TxtPathsR = "";
                    TxtPathsRW = "";
                    TxtPathsRWX = "";
                }
                else
                {
                   
                    msg = "You are not the admin";
                }
            }
            else
            {
                msg = "Wrong admin user name / password";
            }
            StateHasChanged();
            // After a default-credentials setup, waits one second so the success message shows,
            // then forces a full reload of the root page.
            if (ChangeUrl == true)
            {
                await Task.Delay(1000);
                NavMan.NavigateTo("/",true);
            }
        }
        public void Remove(string name)
        {
            User user = Core.Auth(TxtName, TxtPass);
            if (user != null)
            {
                if (user.Lvl == UserLevel.root)
                {
                    // Compared by name, so the logged-in admin cannot delete their own entry.
                    if (name != user.Name)
                    {
                        Core.RemoveUser(name);
                        msg = "Success Removing " + name + " ";
                    }
                    else
                    {
                        msg = "You can't remove yourself";
                    }
                }
                else
                {
                   
                    msg = "You are not the admin";
                }
            }
            else
            {
                msg = "Wrong admin user name / password";
            }
            StateHasChanged();
        }
    }
}
