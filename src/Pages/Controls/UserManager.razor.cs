/*
 * Builds the user manager's markup by hand. It renders a table of every user from Core.GetUsers
 * with their level, allowed paths and a delete button, then the status message, the credential and
 * new-user inputs, the optional path lists and an Add button. Inputs bind two-way through
 * BindConverter and CreateBinder setters on the page's properties, so typed values are in place
 * when Add or Remove reads them. The helper methods wrap each input in a render region, so their
 * inner sequence numbers do not clash with the main tree.
 */
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace AirShare.Pages.Controls
{
    public partial class UserManager
    {

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private NavigationManager NavMan { get; set; }

        /// <summary>
        /// Starts as friend, so the path textareas are visible at first; the dropdown and
        /// OnInitialized can change it.
        /// </summary>
        private string Perm { get; set; } = "friend";
        /// <summary>
        /// Path lists are kept as raw text. The read-only default is a slash followed by a
        /// backslash, and Add passes all three lists to Core.AddUser.
        /// </summary>
        private string TxtPathsR { get; set; } = "/\\";
        private string TxtPathsRW { get; set; } = "";
        private string TxtPathsRWX { get; set; } = "";

        /// <summary>
        /// Sequence numbers are fixed literals, so rows produced by the loops reuse the same
        /// numbers on each iteration, which lets the diff match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.OpenElement(1, "table");
            builder.AddAttribute(2, "class", "table table-bordered");
            builder.AddAttribute(3, "style", "border: 1px solid black; width: 100%");
            foreach (User usr in Core.GetUsers())
            {
                builder.OpenElement(4, "tr");
                builder.OpenElement(5, "td");
                builder.AddContent(6, usr.Name);
                builder.CloseElement();
                builder.OpenElement(7, "td");
                builder.AddContent(8, usr.Lvl);
                builder.CloseElement();
                builder.OpenElement(9, "td");
                builder.OpenElement(10, "table");
                // Each entry of the user's Allowed map becomes a nested row of path and
                // permission, and the enum prints by name, for example Read or Full.
                foreach (KeyValuePair<string, FSPermission> path in usr.Allowed)
                {
                    builder.OpenElement(11, "tr");
                    builder.OpenElement(12, "td");
                    builder.AddContent(13, path.Key);
                    builder.CloseElement();
                    builder.OpenElement(14, "td");
                    builder.AddContent(15, path.Value);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(16, "td");
                builder.OpenElement(17, "button");
                builder.AddAttribute(18, "class", "btn btn-danger");
                // The lambda captures the foreach variable, which C# makes fresh on each
                // iteration, so each button removes its own row's user.
                builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(usr.Name)));
                builder.AddMarkupContent(20, "<i class=\"fa fa-trash\"></i>");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(21, "h2");
            builder.AddContent(22, msg);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            // In default-credentials mode, the admin login, new name and level selector are left
            // out, because OnInitialized already filled them.
            if (!IsDefault)
            {
                AddTextInput(builder, 24, "Admin Name", "name", "text", TxtName, value => TxtName = value);
                AddTextInput(builder, 25, "Admin Pass", "pass", "password", TxtPass, value => TxtPass = value);
                builder.AddMarkupContent(26, "<hr>");
                AddTextInput(builder, 27, "New Name", "name", "text", TxtNewName, value => TxtNewName = value);

                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "form-group");
                builder.AddMarkupContent(30, "<label>Permission Level</label>");
                builder.OpenElement(31, "select");
                builder.AddAttribute(32, "value", BindConverter.FormatValue(Perm));
                // Selecting an option writes Perm and re-renders, which shows or hides the path
                // textareas below.
                builder.AddAttribute(33, "onchange", EventCallback.Factory.CreateBinder(this, value => Perm = value, Perm));
                // Tells the renderer that this binder updates the value attribute, so the
                // browser's current selection stays in sync.
                builder.SetUpdatesAttributeName("value");
                builder.OpenElement(34, "option");
                builder.AddAttribute(35, "value", "guest");
                builder.AddContent(36, " Guest - Read only access to AirShared Folder ");
                builder.CloseElement();
                builder.OpenElement(37, "option");
                builder.AddAttribute(38, "value", "friend");
                builder.AddContent(39, " Friend - Access to the following ");
                builder.CloseElement();
                builder.OpenElement(40, "option");
                builder.AddAttribute(41, "value", "root");
                builder.AddContent(42, " Admin - Full Access to all files (root/Dangerous) ");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            AddTextInput(builder, 43, "New Pass", "pass", "password", TxtNewPass, value => TxtNewPass = value);
            AddTextInput(builder, 44, "New Pass again", "pass2", "password", TxtNewPass2, value => TxtNewPass2 = value);
            builder.CloseElement();

            // Path lists are shown only for the friend level; for guest and root, Add overwrites
            // them anyway.
            if (Perm == "friend")
            {
                AddPathsInput(builder, 45, "Read Only Paths", TxtPathsR, value => TxtPathsR = value);
                AddPathsInput(builder, 46, "Read and Write Paths", TxtPathsRW, value => TxtPathsRW = value);
                AddPathsInput(builder, 47, "Read, Write and Excecute Paths", TxtPathsRWX, value => TxtPathsRWX = value);
            }

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "form-group");
            builder.OpenElement(50, "input");
            builder.AddAttribute(51, "class", "btn btn-success");
            builder.AddAttribute(52, "type", "button");
            // The callback wraps Add, which is async void and not awaited here, so the delayed
            // redirect in Add runs after the click has already been handled.
            builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Add()));
            builder.AddAttribute(54, "value", "Add");
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Emits a labelled form-control input bound to one string property: value shows the
        /// current text, and onchange passes the new text to setter.
        /// </summary>
        private void AddTextInput(RenderTreeBuilder builder, int sequence, string label, string name, string type, string value, Action<string> setter)
        {
            // The region gives the inner sequence numbers 0 to 8 their own scope, so every call
            // can reuse them under a distinct outer sequence.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            // The label is concatenated into raw markup, not added as encoded text.
            builder.AddMarkupContent(2, "<label>" + label + "</label>");
            builder.OpenElement(3, "input");
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "name", name);
            builder.AddAttribute(6, "type", type);
            builder.AddAttribute(7, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(8, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Follows the same pattern as AddTextInput but renders a 5-row, 40-column textarea, and
        /// every path box submits under the name AllowedPaths.
        /// </summary>
        private void AddPathsInput(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setter)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group");
            builder.AddMarkupContent(2, "<label>" + label + "</label>");
            builder.OpenElement(3, "textarea");
            builder.AddAttribute(4, "class", "form-control");
            builder.AddAttribute(5, "name", "AllowedPaths");
            builder.AddAttribute(6, "cols", "40");
            builder.AddAttribute(7, "rows", "5");
            builder.AddAttribute(8, "value", BindConverter.FormatValue(value));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

    }
}
