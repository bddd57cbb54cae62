using AirShare;
using AirShare.Pages.Controls;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection.Metadata.Ecma335;
using System.Threading.Tasks;

namespace AirShare.Pages.Controls
{
    /// <summary>
    /// The folder comes from the query string, as in "/explorer?%2Fhome". A Path of the form
    /// "?term?folder" stands for a search in that folder.
    /// </summary>
    [Route("/explorer")]
    public class Explorer : ComponentBase, IDisposable
    {
        [Inject]
        UserData Userdata { get; set; }
        [Inject]
        private IJSRuntime JSRuntime { get; set; }
        [Inject]
        private NavigationManager NavMan { get; set; }
        [Parameter]
        public string Path { get; set; }
        private User usr { get; set; }
        private bool authed { get; set; }
        private bool Failed { get; set; }
        private string fileHashLink { get; set; } = "";
        private string msg { get; set; }
        private string TxtSearch { get; set; }
        /// <summary>
        /// Setting this property runs SearchFiles. The input binding goes through it, while code
        /// that only needs to change the box text sets TxtSearch directly.
        /// </summary>
        private string TxtSearchChanged
        {
            get { return TxtSearch; }
            set { TxtSearch = value; SearchFiles(); }
        }
        private bool IsSearching => !string.IsNullOrEmpty(TxtSearch);
        private bool ShowProp { get; set; } = false;
        private bool ShowDelete { get; set; } = false;
        private bool ShowRename { get; set; } = false;
        private bool ShowNewfolder { get; set; } = false;
        private bool ShowNewfile { get; set; } = false;
        private bool ShowVdoEditor { get; set; } = false;
        private string DeleteTxt { get; set; }
        private string RenameTxt { get; set; }
        private string NewfolderTxt { get; set; }
        private string NewfileTxt { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tree is written by hand. Each sequence number identifies its call site to the
            // diffing algorithm, so keep them as literal constants that rise through the method,
            // and reuse the same number inside a loop rather than computing one.
            builder.OpenElement(0, "header");
            builder.AddAttribute(1, "class", "top-header-area d-flex align-items-center justify-content-between");
            builder.AddAttribute(2, "style", "left:0;width:100%");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "left-side-content-area d-flex align-items-center");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "ecaps-triggers mr-1 mr-sm-3");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateBack()));
            builder.AddMarkupContent(8, "<div class=\"menu-collasped\"><i class=\"fa fa-chevron-left\"></i></div>\n            ");
            builder.AddMarkupContent(9, "<div class=\"mobile-menu-open\"><i class=\"fa fa-chevron-left\"></i></div>");
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "ecaps-triggers mr-1 mr-sm-3");
            builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateHome()));
            builder.AddMarkupContent(14, "<div class=\"menu-collasped\"><i class=\"fa fa-home\"></i></div>\n            ");
            builder.AddMarkupContent(15, "<div class=\"mobile-menu-open\"><i class=\"fa fa-home\"></i></div>");
            builder.CloseElement();
            // The restore button appears only while the file viewer is minimized.
            if (MinimizedFilePopup)
            {
                builder.OpenElement(16, "div");
                builder.AddAttribute(17, "class", "ecaps-triggers mr-1 mr-sm-3");
                builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowMinimizedPopup()));
                builder.AddMarkupContent(19, "<div class=\"menu-collasped\"><i class=\"fa fa-eye\"></i></div>\n                ");
                builder.AddMarkupContent(20, "<div class=\"mobile-menu-open\"><i class=\"fa fa-eye\"></i></div>");
                builder.CloseElement();
            }
            builder.OpenElement(21, "ul");
            builder.AddAttribute(22, "class", "left-side-navbar d-flex align-items-center");
            builder.AddAttribute(23, "style", "width: 100%;");
            builder.OpenElement(24, "li");
            builder.AddAttribute(25, "class", "hide-phone app-search");
            builder.AddAttribute(26, "style", " width: 100%;    margin-left: 0px;");
            builder.OpenElement(27, "input");
            builder.AddAttribute(28, "type", "text");
            builder.AddAttribute(29, "style", "width: 100%;");
            builder.AddAttribute(30, "placeholder", "Search...");
            // The search box binds on input, so every keystroke runs the TxtSearchChanged setter
            // and with it a search navigation. SetUpdatesAttributeName tells the renderer that
            // this event updates "value", so the box keeps what the user typed.
            builder.AddAttribute(31, "value", BindConverter.FormatValue(TxtSearchChanged));
            builder.AddAttribute(32, "oninput", EventCallback.Factory.CreateBinder(this, value => TxtSearchChanged = value, TxtSearchChanged));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(33, "\n                <span class=\"bx bx-search-alt\"></span>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(34, "\n\n    ");
            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "right-side-navbar d-flex align-items-center justify-content-end");
            builder.AddMarkupContent(37, "<div class=\"right-side-trigger\" id=\"rightSideTrigger\"><i class=\"bx bx-menu-alt-right\"></i></div>\n        \n        ");
            builder.OpenElement(38, "ul");
            builder.AddAttribute(39, "class", "right-side-content d-flex align-items-center");
            builder.AddMarkupContent(40, "<li class=\"full-screen-mode ml-1\"><a href=\"javascript:\" id=\"fullScreenMode\"><i class=\"bx bx-exit-fullscreen\"></i></a></li>\n\n\n            ");
            builder.OpenElement(41, "li");
            builder.AddAttribute(42, "class", "nav-item dropdown ");
            builder.AddMarkupContent(43, "<button type=\"button\" class=\"btn dropdown-toggle\" data-toggle=\"dropdown\" aria-haspopup=\"true\" aria-expanded=\"false\"><i class=\"fa fa-user-o\"></i></button>\n                ");
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "dropdown-menu profile dropdown-menu-right");
            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "user-profile-area");
            if (authed)
            {
                builder.OpenElement(48, "a");
                builder.AddAttribute(49, "href", "#");
                builder.AddAttribute(50, "class", "dropdown-item");
                builder.AddMarkupContent(51, "<i class=\"bx bx-user font-15\" aria-hidden=\"true\"></i> ");
                builder.AddContent(52, usr?.Name);
                builder.CloseElement();
                // Settings is offered only to users at UserLevel.root or above.
                if (usr != null && usr.Lvl >= UserLevel.root)
                {
                    builder.AddMarkupContent(53, "<a href=\"/settings\" class=\"dropdown-item\"><i class=\"bx bx-wrench font-15\" aria-hidden=\"true\"></i> Settings</a>");
                }
                builder.AddMarkupContent(54, "<a href=\"/signout\" class=\"dropdown-item\"><i class=\"bx bx-power-off font-15\" aria-hidden=\"true\"></i> Sign-out</a>");
            }
            else
            {
                builder.AddMarkupContent(55, "<a href=\"#\" class=\"dropdown-item\"><i class=\"bx bx-user font-15\" aria-hidden=\"true\"></i> My Profile</a>\n                            ");
                builder.AddMarkupContent(56, "<a href=\"/signout\" class=\"dropdown-item\"><i class=\"bx bx-power-off font-15\" aria-hidden=\"true\"></i> Sign-out</a>");
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n");
            builder.OpenElement(58, "nav");
            builder.AddAttribute(59, "aria-label", "breadcrumb");
            builder.OpenElement(60, "ol");
            builder.AddAttribute(61, "class", "breadcrumb mb-0");
            int crumbIndex = 0;
            // Built from LoadedPath, the folder actually listed, not from Path, which can change
            // before the listing does.
            var crumbs = PathToBreadCrumb(LoadedPath);
            if (crumbs.Count == 0)
            {
                builder.AddMarkupContent(62, "<li class=\"breadcrumb-item active\" aria-current=\"page\">Root  /</li>");
            }
            else
            {
                foreach (var crumb in crumbs)
                {
                    crumbIndex++;
                    // The last crumb is the current folder and is shown as plain text; earlier
                    // crumbs are links to their own path.
                    bool isLast = crumbs.Count == crumbIndex;
                    builder.OpenElement(63, "li");
                    builder.AddAttribute(64, "class", "breadcrumb-item " + (isLast ? "active" : ""));
                    builder.AddAttribute(65, "aria-current", isLast ? "page" : "");
                    if (isLast)
                    {
                        builder.AddContent(66, crumb.Value);
                    }
                    else
                    {
                        builder.OpenElement(67, "a");
                        builder.AddAttribute(68, "href", "explorer?" + crumb.Key);
                        builder.AddContent(69, crumb.Value);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
            builder.CloseElement();
            if (authed)
            {
                builder.OpenElement(70, "div");
                builder.AddAttribute(71, "class", "file-area table-responsive");
                builder.OpenElement(72, "table");
                builder.AddAttribute(73, "class", "file-ex file-ex-hover table-borderless table-nowrap");
                builder.AddAttribute(74, "id", "myTable");
                builder.AddMarkupContent(75, "<colgroup><col style=\"width: 36px;\">\n                <col style=\"width: 42px;\">\n                <col style=\"width: auto;\">\n                <col></colgroup>\n            ");
                builder.OpenElement(76, "thead");
                builder.OpenElement(77, "tr");
                builder.AddAttribute(78, "style", "border-bottom: 1px solid #dee2e6;");
                builder.AddMarkupContent(79, "<td data-toggle=\"dropdown\" aria-expanded=\"false\"><span><i class=\"fa fa-ellipsis-v\"></i></span></td>\n                    ");
                builder.AddMarkupContent(80, "<th>#</th>\n                    ");
                builder.AddMarkupContent(81, "<th>Name</th>\n                    ");
                builder.AddMarkupContent(82, "<th>Type</th>\n                    ");
                builder.OpenElement(83, "div");
                builder.AddAttribute(84, "class", "dropdown-menu");
                builder.AddMarkupContent(85, "<a class=\"dropdown-item disabled\" href=\"javascript:void(0)\"><i class=\"mr-1 fa fa-plus\"></i> New</a>\n                        <div class=\"dropdown-divider\"></div>\n                        ");
                builder.OpenElement(86, "a");
                builder.AddAttribute(87, "class", "dropdown-item");
                builder.AddAttribute(88, "href", "javascript:void(0)");
                builder.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    NewfolderTxt = "New Folder";
                    ShowNewfolder = true;
                    StateHasChanged();
                }));
                builder.AddMarkupContent(90, "<i class=\"mr-1 i-icon i-folder\"></i> Folder");
                builder.CloseElement();
                builder.AddMarkupContent(91, "\n                        ");
                builder.OpenElement(92, "a");
                builder.AddAttribute(93, "class", "dropdown-item");
                builder.AddAttribute(94, "href", "javascript:void(0)");
                builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    NewfileTxt = "New File.txt";
                    ShowNewfile = true;
                    StateHasChanged();
                }));
                builder.AddMarkupContent(96, "<i class=\"mr-1 i-icon i-Text\"></i> File");
                builder.CloseElement();
                builder.AddMarkupContent(97, "\n                        <div class=\"dropdown-divider\"></div>\n                        ");
                builder.AddMarkupContent(98, "<a class=\"dropdown-item disabled\" href=\"javascript:void(0)\"><i class=\"mr-1 fa fa-paste\"></i> Paste</a>\n                        <div class=\"dropdown-divider\"></div>\n                        ");
                builder.OpenElement(99, "a");
                builder.AddAttribute(100, "class", "dropdown-item");
                builder.AddAttribute(101, "href", "javascript:void(0)");
                builder.AddAttribute(102, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    // Opens the properties of the listed folder by passing its path as the entry
                    // name. Path.Combine returns its second argument unchanged when that argument
                    // is rooted, so SelectEntry resolves to the folder itself.
                    SelectEntry(new FSEntry { Name = DE.Path, Atrb = FSFileAttrib.Directory }, false);
                    ShowProp = true;
                }));
                builder.AddMarkupContent(103, "<i class=\"mr-1 fa fa-wrench\"></i> Properties");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(104, "\n            ");
                builder.OpenElement(105, "tbody");
                if (Failed)
                {
                    builder.OpenElement(106, "tr");
                    builder.OpenElement(107, "th");
                    builder.AddAttribute(108, "class", "text-center");
                    builder.AddAttribute(109, "colspan", "4");
                    // While Failed, msg is a code: "0" shows a spinner, "1" Folder Access Denied
                    // and "2" Invalid Path. Any other value leaves the row empty.
                    if (msg == "0")
                    {
                        builder.AddMarkupContent(110, "<center><div class=\"spinner-border text-success m-0\" role=\"status\"></div></center>");
                    }
                    else if (msg == "1")
                    {
                        builder.AddMarkupContent(111, "<div class=\"alert alert-dark mb-0\">\n                                    Folder Access Denied!\n                                </div>");
                    }
                    else if (msg == "2")
                    {
                        builder.AddMarkupContent(112, "<div class=\"alert alert-danger mb-0\">\n                                    Invalid Path!\n                                </div>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (DE?.SubDirs.Count == 0 && DE?.Files.Count == 0)
                {
                    // While searching, an empty result is shown as still in progress, because
                    // results arrive as LoadDir snapshots.
                    if (IsSearching)
                    {
                        builder.OpenElement(113, "tr");
                        builder.OpenElement(114, "th");
                        builder.AddAttribute(115, "class", "text-center");
                        builder.AddAttribute(116, "colspan", "4");
                        builder.OpenElement(117, "div");
                        builder.AddAttribute(118, "class", "alert alert-dark mb-0");
                        builder.AddMarkupContent(119, "\n                                    Searching for ");
                        builder.AddContent(120, TxtSearch);
                        builder.AddMarkupContent(121, " Please Wait...\n                                ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddMarkupContent(122, "<tr><th class=\"text-center\" colspan=\"4\"><div class=\"alert alert-dark mb-0\">\n                                    This Folder Is Empty!\n                                </div></th></tr>");
                    }
                }
                else
                {
                    foreach (var fse in DE?.SubDirs)
                    {
                        builder.OpenElement(123, "tr");
                        // Each row's lambdas capture the foreach variable, which C# scopes per
                        // iteration, so every row acts on its own entry. Double-click opens the
                        // folder, and the ellipsis cell opens its properties.
                        builder.AddAttribute(124, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Navigate(fse.Name)));
                        builder.OpenElement(125, "td");
                        builder.AddAttribute(126, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            ShowProp = true;
                            SelectEntry(fse, false);
                        }));
                        builder.AddMarkupContent(127, "<span><i class=\"fa fa-ellipsis-v\"></i></span>");
                        builder.CloseElement();
                        builder.AddMarkupContent(128, "\n                            ");
                        builder.AddMarkupContent(129, "<td><span class=\"i-icon i-folder\"></span></td>\n                            ");
                        builder.OpenElement(130, "td");
                        builder.AddContent(131, fse.Name);
                        builder.CloseElement();
                        builder.AddMarkupContent(132, "\n                            ");
                        builder.AddMarkupContent(133, "<td>Folder</td>");
                        builder.CloseElement();
                    }
                    foreach (var fse in DE?.Files)
                    {
                        builder.OpenElement(134, "tr");
                        // Double-click opens the file in the popup viewer rather than leaving the
                        // page.
                        builder.AddAttribute(135, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateFile(fse, true)));
                        builder.OpenElement(136, "td");
                        builder.AddAttribute(137, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            ShowProp = true;
                            SelectEntry(fse, true);
                        }));
                        builder.AddMarkupContent(138, "<span><i class=\"fa fa-ellipsis-v\"></i></span>");
                        builder.CloseElement();
                        builder.AddMarkupContent(139, "\n                            ");
                        builder.OpenElement(140, "td");
                        builder.OpenElement(141, "span");
                        builder.AddAttribute(142, "class", "i-icon " + fse.IconicTypeCSS);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(143, "\n                            ");
                        builder.OpenElement(144, "td");
                        builder.AddContent(145, fse.Name);
                        builder.CloseElement();
                        builder.AddMarkupContent(146, "\n                            ");
                        builder.OpenElement(147, "td");
                        // The type column shows the entry's FSFileAttrib value as text.
                        builder.AddContent(148, fse.Atrb);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                // Dialogs are layered by z-index: the file viewer at 1051, properties at 1052, and
                // the delete, rename, new-item and video dialogs at 1055. Dialogs opened from
                // properties therefore sit above it.
                if (ShowProp)
                {
                    builder.OpenElement(149, "div");
                    builder.AddAttribute(150, "class", "modal fade show");
                    builder.AddAttribute(151, "role", "dialog");
                    builder.AddAttribute(152, "tabindex", "-1");
                    builder.AddAttribute(153, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1052;");
                    builder.AddAttribute(154, "aria-modal", "true");
                    builder.OpenElement(155, "div");
                    builder.AddAttribute(156, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(157, "div");
                    builder.AddAttribute(158, "class", "modal-content");
                    builder.OpenElement(159, "div");
                    builder.AddAttribute(160, "class", "modal-header");
                    builder.OpenElement(161, "h6");
                    builder.AddAttribute(162, "class", "modal-title");
                    builder.AddAttribute(163, "id", "modfoLabel");
                    builder.AddContent(164, IsSelectedFile ? "File" : "Folder");
                    builder.AddContent(165, " Properties");
                    builder.CloseElement();
                    builder.AddMarkupContent(166, "\n                        ");
                    builder.OpenElement(167, "button");
                    builder.AddAttribute(168, "type", "button");
                    builder.AddAttribute(169, "class", "close");
                    builder.AddAttribute(170, "data-dismiss", "modal");
                    builder.AddAttribute(171, "aria-label", "Close");
                    builder.AddAttribute(172, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ShowProp = false; }));
                    builder.AddMarkupContent(173, "<span aria-hidden=\"true\">×</span>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(174, "\n                    ");
                    builder.OpenElement(175, "div");
                    builder.AddAttribute(176, "class", "modal-body");
                    // SelectEntry sets exactly one of SelFileInfo and SelDirectoryInfo, which
                    // selects the file or the folder layout.
                    if (SelFileInfo != null)
                    {
                        builder.AddMarkupContent(177, "<ul class=\"nav nav-tabs nav-bordered nav-justified\"><li class=\"nav-item\"><a href=\"#info-p\" data-toggle=\"tab\" aria-expanded=\"false\" class=\"nav-link active\">\n                                        Info\n                                    </a></li>\n                                <li class=\"nav-item\"><a href=\"#perview-p\" data-toggle=\"tab\" aria-expanded=\"true\" class=\"nav-link\">\n                                        Preview\n                                    </a></li></ul>\n                            ");
                        builder.OpenElement(178, "div");
                        builder.AddAttribute(179, "class", "tab-content");
                        builder.OpenElement(180, "div");
                        builder.AddAttribute(181, "class", "tab-pane active");
                        builder.AddAttribute(182, "id", "info-p");
                        builder.OpenElement(183, "center");
                        builder.AddAttribute(184, "class", "mb-10");
                        builder.OpenElement(185, "span");
                        builder.AddAttribute(186, "class", "i-icon-ex-lg " + GetSelectedIcon());
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(187, "\n                                    ");
                        builder.OpenElement(188, "div");
                        builder.AddAttribute(189, "class", "table-responsive");
                        builder.OpenElement(190, "table");
                        builder.AddAttribute(191, "class", "file-ex table-borderless table-nowrap");
                        builder.OpenElement(192, "thead");
                        builder.OpenElement(193, "tr");
                        builder.AddMarkupContent(194, "<th>Name</th>\n                                                    ");
                        builder.OpenElement(195, "th");
                        builder.AddContent(196, SelFileInfo.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(197, "\n                                                ");
                        builder.OpenElement(198, "tr");
                        builder.AddMarkupContent(199, "<th>Extention</th>\n                                                    ");
                        builder.OpenElement(200, "th");
                        builder.AddContent(201, SelFileInfo.Extension);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(202, "\n                                                ");
                        builder.OpenElement(203, "tr");
                        builder.AddMarkupContent(204, "<th>Size</th>\n                                                    ");
                        builder.OpenElement(205, "th");
                        builder.AddContent(206, Core.GetSizeString(SelFileInfo.Length));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(207, "\n                                                ");
                        builder.OpenElement(208, "tr");
                        builder.AddMarkupContent(209, "<th>Created</th>\n                                                    ");
                        builder.OpenElement(210, "th");
                        builder.AddContent(211, SelFileInfo.CreationTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(212, "\n                                                ");
                        builder.OpenElement(213, "tr");
                        builder.AddMarkupContent(214, "<th>Last Access</th>\n                                                    ");
                        builder.OpenElement(215, "th");
                        builder.AddContent(216, SelFileInfo.LastAccessTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(217, "\n                                                ");
                        builder.OpenElement(218, "tr");
                        builder.AddMarkupContent(219, "<th>Last Write</th>\n                                                    ");
                        builder.OpenElement(220, "th");
                        builder.AddContent(221, SelFileInfo.LastWriteTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(222, "\n                                                ");
                        builder.OpenElement(223, "tr");
                        builder.AddMarkupContent(224, "<th>Read Only</th>\n                                                    ");
                        builder.OpenElement(225, "th");
                        builder.AddContent(226, SelFileInfo.IsReadOnly);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(227, "\n                                                ");
                        builder.OpenElement(228, "tr");
                        builder.AddMarkupContent(229, "<th>Attributes</th>\n                                                    ");
                        builder.OpenElement(230, "th");
                        builder.AddContent(231, SelFileInfo.Attributes);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(232, "\n\n                                    ");
                        builder.OpenElement(233, "div");
                        builder.AddAttribute(234, "class", "row align-items-center justify-content-between");
                        builder.OpenElement(235, "div");
                        builder.AddAttribute(236, "class", "col-12");
                        builder.OpenElement(237, "div");
                        builder.AddAttribute(238, "class", "input-group mb-0");
                        builder.OpenElement(239, "input");
                        builder.AddAttribute(240, "type", "text");
                        builder.AddAttribute(241, "class", "form-control");
                        builder.AddAttribute(242, "placeholder", "File URL");
                        builder.AddAttribute(243, "readonly");
                        builder.AddAttribute(244, "value", fileHashLink);
                        builder.CloseElement();
                        builder.AddMarkupContent(245, "\n                                                ");
                        builder.OpenElement(246, "div");
                        builder.AddAttribute(247, "class", "input-group-append");
                        // SelectEntry clears fileHashLink, so each selection starts with the Get
                        // Link button and a link is made only on request.
                        if (string.IsNullOrWhiteSpace(fileHashLink))
                        {
                            builder.OpenElement(248, "button");
                            builder.AddAttribute(249, "type", "button");
                            builder.AddAttribute(250, "class", "btn btn-success active");
                            builder.AddAttribute(251, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                fileHashLink = FileHashLink(SelectedEntry);
                                StateHasChanged();
                            }));
                            builder.AddMarkupContent(252, "<i class=\"fa fa-share\"></i> Get Link ");
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.AddMarkupContent(253, "<button class=\"btn btn-secondary\" type=\"button\"><i class=\"fa fa-copy\"></i></button>\n                                                        ");
                            builder.OpenElement(254, "a");
                            builder.AddAttribute(255, "class", "btn btn-success active");
                            builder.AddAttribute(256, "href", fileHashLink);
                            builder.AddAttribute(257, "target", "_blank");
                            builder.AddMarkupContent(258, "<i class=\"fa fa-download\"></i>");
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(259, "\n                                ");
                        builder.OpenElement(260, "div");
                        builder.AddAttribute(261, "class", "tab-pane");
                        builder.AddAttribute(262, "id", "perview-p");
                        builder.OpenElement(263, "table");
                        builder.OpenElement(264, "tr");
                        builder.OpenElement(265, "td");
                        builder.OpenElement(266, "button");
                        builder.AddAttribute(267, "type", "button");
                        builder.AddAttribute(268, "class", "btn btn-success active");
                        builder.AddAttribute(269, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            OpenPopupViewer(FSFileAttrib.Text, SelectedEntry);
                            ShowProp = false;
                        }));
                        builder.AddMarkupContent(270, "<i class=\"i-icon i-Text\"></i> View as Text ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(271, "    \n                                        ");
                        builder.OpenElement(272, "tr");
                        builder.OpenElement(273, "td");
                        builder.OpenElement(274, "button");
                        builder.AddAttribute(275, "type", "button");
                        builder.AddAttribute(276, "class", "btn btn-success active");
                        builder.AddAttribute(277, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            OpenPopupViewer(FSFileAttrib.Document, SelectedEntry);
                            ShowProp = false;
                        }));
                        builder.AddMarkupContent(278, "<i class=\"i-icon i-OfficeDocument\"></i> View as Document ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(279, "    \n                                        ");
                        builder.OpenElement(280, "tr");
                        builder.OpenElement(281, "td");
                        builder.OpenElement(282, "button");
                        builder.AddAttribute(283, "type", "button");
                        builder.AddAttribute(284, "class", "btn btn-success active");
                        builder.AddAttribute(285, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            OpenPopupViewer(FSFileAttrib.Image, SelectedEntry);
                            ShowProp = false;
                        }));
                        builder.AddMarkupContent(286, "<i class=\"i-icon i-Image\"></i> View as Image ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(287, "    \n                                         ");
                        builder.OpenElement(288, "tr");
                        builder.OpenElement(289, "td");
                        builder.OpenElement(290, "button");
                        builder.AddAttribute(291, "type", "button");
                        builder.AddAttribute(292, "class", "btn btn-success active");
                        builder.AddAttribute(293, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            OpenPopupViewer(FSFileAttrib.Video, SelectedEntry);
                            ShowProp = false;
                        }));
                        builder.AddMarkupContent(294, "<i class=\"i-icon i-Video\"></i> Watch as Video ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(295, "    \n                                         ");
                        builder.OpenElement(296, "tr");
                        builder.OpenElement(297, "td");
                        builder.OpenElement(298, "button");
                        builder.AddAttribute(299, "type", "button");
                        builder.AddAttribute(300, "class", "btn btn-success active");
                        builder.AddAttribute(301, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            OpenPopupViewer(FSFileAttrib.Audio, SelectedEntry);
                            ShowProp = false;
                        }));
                        builder.AddMarkupContent(302, "<i class=\"i-icon i-Audio\"></i> Listen as Audio ");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else if (SelDirectoryInfo != null)
                    {
                        builder.AddMarkupContent(303, "<center class=\"mb-10\"><span class=\"i-icon-ex-lg i-folder\"></span></center>\n                            ");
                        builder.OpenElement(304, "div");
                        builder.AddAttribute(305, "class", "table-responsive");
                        builder.OpenElement(306, "table");
                        builder.AddAttribute(307, "class", "file-ex table-borderless table-nowrap");
                        builder.OpenElement(308, "thead");
                        builder.OpenElement(309, "tr");
                        builder.AddMarkupContent(310, "<th>Name</th>\n                                            ");
                        builder.OpenElement(311, "th");
                        builder.AddContent(312, SelDirectoryInfo.Name);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(313, "\n                                        ");
                        builder.OpenElement(314, "tr");
                        builder.AddMarkupContent(315, "<th>Full Name</th>\n                                            ");
                        builder.OpenElement(316, "th");
                        builder.AddContent(317, SelDirectoryInfo.FullName);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(318, "\n                                        ");
                        builder.AddMarkupContent(319, "<tr><th>Size</th>\n                                            <th></th></tr>\n                                        ");
                        builder.OpenElement(320, "tr");
                        builder.AddMarkupContent(321, "<th>Created</th>\n                                            ");
                        builder.OpenElement(322, "th");
                        builder.AddContent(323, SelDirectoryInfo.CreationTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(324, "\n                                        ");
                        builder.OpenElement(325, "tr");
                        builder.AddMarkupContent(326, "<th>Last Access</th>\n                                            ");
                        builder.OpenElement(327, "th");
                        builder.AddContent(328, SelDirectoryInfo.LastAccessTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(329, "\n                                        ");
                        builder.OpenElement(330, "tr");
                        builder.AddMarkupContent(331, "<th>Last Write</th>\n                                            ");
                        builder.OpenElement(332, "th");
                        builder.AddContent(333, SelDirectoryInfo.LastWriteTime);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(334, "\n                                        ");
                        builder.OpenElement(335, "tr");
                        builder.AddMarkupContent(336, "<th>Attributes</th>\n                                            ");
                        builder.OpenElement(337, "th");
                        builder.AddContent(338, SelDirectoryInfo.Attributes);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(339, "\n                                        ");
                        builder.AddMarkupContent(340, "<tr><td colspan=\"2\"> Script to Download All files (1 time use)</td></tr>");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.AddMarkupContent(341, "\n                            ");
                        builder.OpenElement(342, "div");
                        builder.AddAttribute(343, "class", "row align-items-center justify-content-between");
                        builder.OpenElement(344, "div");
                        builder.AddAttribute(345, "class", "col-12");
                        builder.OpenElement(346, "div");
                        builder.AddAttribute(347, "class", "input-group mb-0");
                        if (string.IsNullOrWhiteSpace(fileHashLink))
                        {
                            builder.OpenElement(348, "div");
                            builder.AddAttribute(349, "class", "input-group-append");
                            builder.OpenElement(350, "button");
                            builder.AddAttribute(351, "type", "button");
                            builder.AddAttribute(352, "class", "btn btn-success active");
                            builder.AddAttribute(353, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                // false asks for the "cmd" variant and true, on the next button,
                                // for "bash"; see GetHashedDirectoryURL.
                                fileHashLink = GetHashedDirectoryURL(SelectedEntry, false);
                                StateHasChanged();
                            }));
                            builder.AddMarkupContent(354, "<i class=\"fa fa-share\"></i> Get Link CURL <i class=\"fa fa-windows\"></i> <i class=\"fa fa-linux\"></i> <i class=\"fa fa-apple\"></i> <i class=\"fa fa-android\"></i>");
                            builder.CloseElement();
                            builder.CloseElement();
                            builder.AddMarkupContent(355, "\n                                                <i class=\"fa fa-split\"></i>\n                                                ");
                            builder.OpenElement(356, "div");
                            builder.AddAttribute(357, "class", "input-group-append");
                            builder.OpenElement(358, "button");
                            builder.AddAttribute(359, "type", "button");
                            builder.AddAttribute(360, "class", "btn btn-success active");
                            builder.AddAttribute(361, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                fileHashLink = GetHashedDirectoryURL(SelectedEntry, true);
                                StateHasChanged();
                            }));
                            builder.AddMarkupContent(362, "<i class=\"fa fa-share\"></i> Get Link WGET <i class=\"fa fa-linux\"></i> <i class=\"fa fa-apple\"></i>");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        else
                        {
                            builder.OpenElement(363, "div");
                            builder.AddAttribute(364, "class", "input-group-append");
                            builder.OpenElement(365, "input");
                            builder.AddAttribute(366, "type", "text");
                            builder.AddAttribute(367, "class", "form-control");
                            builder.AddAttribute(368, "placeholder", "File URL");
                            builder.AddAttribute(369, "readonly");
                            builder.AddAttribute(370, "value", fileHashLink);
                            builder.CloseElement();
                            builder.AddMarkupContent(371, "\n                                                    ");
                            builder.AddMarkupContent(372, "<button class=\"btn btn-secondary\" type=\"button\"><i class=\"fa fa-copy\"></i></button>\n                                                    ");
                            builder.OpenElement(373, "a");
                            builder.AddAttribute(374, "class", "btn btn-success active");
                            builder.AddAttribute(375, "href", fileHashLink);
                            builder.AddAttribute(376, "target", "_blank");
                            builder.AddMarkupContent(377, "<i class=\"fa fa-download\"></i>");
                            builder.CloseElement();
                            builder.AddMarkupContent(378, "\n                                                    ");
                            builder.OpenElement(379, "button");
                            builder.AddAttribute(380, "type", "button");
                            builder.AddAttribute(381, "class", "btn btn-danger");
                            // Clearing the link brings back the two Get Link buttons.
                            builder.AddAttribute(382, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { fileHashLink = null; }));
                            builder.AddMarkupContent(383, "<i class=\"fa fa-close\"></i>");
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(384, "\n                    ");
                    builder.OpenElement(385, "div");
                    builder.AddAttribute(386, "class", "modal-footer");
                    // The New menu appears only when the properties dialog shows the listed folder
                    // itself, as opened from the table header. The match requires DE.Path to be in
                    // the same form that DirectoryInfo.FullName produces.
                    if (SelDirectoryInfo != null && SelDirectoryInfo.FullName == DE?.Path)
                    {
                        builder.OpenElement(387, "div");
                        builder.AddAttribute(388, "class", "btn-group");
                        builder.AddMarkupContent(389, "<button type=\"button\" class=\"btn btn-success active dropdown-toggle\" data-toggle=\"dropdown\" aria-expanded=\"false\"><i class=\"fa fa-plus\"></i> New</button>\n                                ");
                        builder.OpenElement(390, "div");
                        builder.AddAttribute(391, "class", "dropdown-menu");
                        builder.OpenElement(392, "a");
                        builder.AddAttribute(393, "class", "dropdown-item");
                        builder.AddAttribute(394, "href", "javascript:void(0)");
                        builder.AddAttribute(395, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            NewfolderTxt = "New Folder";
                            ShowNewfolder = true;
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(396, "<i class=\"mr-1 i-icon i-folder\"></i> Folder");
                        builder.CloseElement();
                        builder.AddMarkupContent(397, "\n                                    <div class=\"dropdown-divider\"></div>\n                                    ");
                        builder.OpenElement(398, "a");
                        builder.AddAttribute(399, "class", "dropdown-item");
                        builder.AddAttribute(400, "href", "javascript:void(0)");
                        builder.AddAttribute(401, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            NewfileTxt = "New File.txt";
                            ShowNewfile = true;
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(402, "<i class=\"mr-1 i-icon i-Text\"></i> File");
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    if (IsSelectedFile)
                    {
                        builder.OpenElement(403, "button");
                        builder.AddAttribute(404, "type", "button");
                        builder.AddAttribute(405, "class", "btn btn-info");
                        builder.AddAttribute(406, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            DownloadFile(SelectedEntry);
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(407, "<i class=\"fa fa-download\"></i>");
                        builder.CloseElement();
                        builder.AddMarkupContent(408, "\n                            ");
                        builder.OpenElement(409, "button");
                        builder.AddAttribute(410, "type", "button");
                        builder.AddAttribute(411, "class", "btn btn-dark");
                        builder.AddAttribute(412, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            NavigateFile(SelectedEntry, false);
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(413, "<i class=\"fa fa-arrow-circle-o-up\"></i>");
                        builder.CloseElement();
                        // The edit button appears only for video entries and opens the AVConverter
                        // dialog.
                        if (SelectedEntry.CheckIs(FSFileAttrib.Video))
                        {
                            builder.OpenElement(414, "button");
                            builder.AddAttribute(415, "type", "button");
                            builder.AddAttribute(416, "class", "btn btn-success active");
                            builder.AddAttribute(417, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                ShowVdoEditor = true;
                                StateHasChanged();
                            }));
                            builder.AddMarkupContent(418, "<i class=\"fa fa-edit\"></i>");
                            builder.CloseElement();
                        }
                    }
                    else
                    {
                        builder.OpenElement(419, "button");
                        builder.AddAttribute(420, "type", "button");
                        builder.AddAttribute(421, "class", "btn btn-success");
                        builder.AddAttribute(422, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            // false downloads only the files directly in the folder; true also
                            // walks every subfolder.
                            DownloadDir(SelectedEntry, false);
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(423, "<i class=\"fa fa-download\"></i> Download only files in this Folder");
                        builder.CloseElement();
                        builder.AddMarkupContent(424, "\n                            ");
                        builder.OpenElement(425, "button");
                        builder.AddAttribute(426, "type", "button");
                        builder.AddAttribute(427, "class", "btn btn-danger");
                        builder.AddAttribute(428, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        {
                            DownloadDir(SelectedEntry, true);
                            StateHasChanged();
                        }));
                        builder.AddMarkupContent(429, "<i class=\"fa fa-download\"></i> Download all files inside this and sub folders");
                        builder.CloseElement();
                    }
                    builder.OpenElement(430, "button");
                    builder.AddAttribute(431, "type", "button");
                    builder.AddAttribute(432, "class", "btn btn-danger");
                    builder.AddAttribute(433, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        ShowDelete = true;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(434, "<i class=\"fa fa-trash\"></i>");
                    builder.CloseElement();
                    builder.AddMarkupContent(435, "\n                        ");
                    builder.OpenElement(436, "button");
                    builder.AddAttribute(437, "type", "button");
                    builder.AddAttribute(438, "class", "btn btn-secondary");
                    builder.AddAttribute(439, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // The rename box starts with the current name.
                        RenameTxt = SelectedEntry?.Name;
                        ShowRename = true;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(440, "<i class=\"fa fa-pencil\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowDelete)
                {
                    builder.OpenElement(441, "div");
                    builder.AddAttribute(442, "class", "modal fade show");
                    builder.AddAttribute(443, "role", "dialog");
                    builder.AddAttribute(444, "tabindex", "-1");
                    builder.AddAttribute(445, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1055;");
                    builder.AddAttribute(446, "aria-modal", "true");
                    builder.OpenElement(447, "div");
                    builder.AddAttribute(448, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(449, "div");
                    builder.AddAttribute(450, "class", "modal-content");
                    builder.OpenElement(451, "div");
                    builder.AddAttribute(452, "class", "modal-body");
                    builder.OpenElement(453, "h5");
                    builder.AddAttribute(454, "class", "modal-title text-center");
                    builder.AddContent(455, "Delete ");
                    builder.AddContent(456, IsSelectedFile ? "File" : "Folder");
                    builder.CloseElement();
                    builder.AddMarkupContent(457, "\n                        <hr>\n                        ");
                    builder.OpenElement(458, "div");
                    builder.AddAttribute(459, "class", "form-group mb-3");
                    builder.AddMarkupContent(460, "<label>Confirm Delete</label>\n                            ");
                    builder.OpenElement(461, "input");
                    builder.AddAttribute(462, "type", "text");
                    builder.AddAttribute(463, "class", "form-control");
                    builder.AddAttribute(464, "value", BindConverter.FormatValue(DeleteTxt));
                    // Bound on change rather than on input, so the value is committed when the
                    // browser fires change, typically on leaving the field.
                    builder.AddAttribute(465, "onchange", EventCallback.Factory.CreateBinder(this, value => DeleteTxt = value, DeleteTxt));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(466, "\n                    ");
                    builder.OpenElement(467, "div");
                    builder.AddAttribute(468, "class", "modal-footer");
                    builder.OpenElement(469, "button");
                    builder.AddAttribute(470, "type", "button");
                    builder.AddAttribute(471, "class", "btn btn-primary");
                    builder.AddAttribute(472, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // Cancelling clears the text so the dialog reopens empty.
                        DeleteTxt = string.Empty;
                        ShowDelete = false;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(473, "<i class=\"fa fa-close\"></i> Cancel");
                    builder.CloseElement();
                    builder.AddMarkupContent(474, "\n                        ");
                    builder.AddMarkupContent(475, "<button type=\"button\" class=\"btn btn-danger\"><i class=\"fa fa-trash\"></i> Delete</button>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowRename)
                {
                    builder.OpenElement(476, "div");
                    builder.AddAttribute(477, "class", "modal fade show");
                    builder.AddAttribute(478, "role", "dialog");
                    builder.AddAttribute(479, "tabindex", "-1");
                    builder.AddAttribute(480, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1055;");
                    builder.AddAttribute(481, "aria-modal", "true");
                    builder.OpenElement(482, "div");
                    builder.AddAttribute(483, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(484, "div");
                    builder.AddAttribute(485, "class", "modal-content");
                    builder.OpenElement(486, "div");
                    builder.AddAttribute(487, "class", "modal-body");
                    builder.OpenElement(488, "h5");
                    builder.AddAttribute(489, "class", "modal-title text-center");
                    builder.AddContent(490, "Rename ");
                    builder.AddContent(491, IsSelectedFile ? "File" : "Folder");
                    builder.CloseElement();
                    builder.AddMarkupContent(492, "\n                        <hr>\n                        ");
                    builder.OpenElement(493, "div");
                    builder.AddAttribute(494, "class", "form-group mb-3");
                    builder.OpenElement(495, "label");
                    builder.AddContent(496, IsSelectedFile ? "File" : "Folder");
                    builder.AddContent(497, " Name");
                    builder.CloseElement();
                    builder.AddMarkupContent(498, "\n                            ");
                    builder.OpenElement(499, "input");
                    builder.AddAttribute(500, "type", "text");
                    builder.AddAttribute(501, "class", "form-control");
                    builder.AddAttribute(502, "value", BindConverter.FormatValue(RenameTxt));
                    builder.AddAttribute(503, "onchange", EventCallback.Factory.CreateBinder(this, value => RenameTxt = value, RenameTxt));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(504, "\n                    ");
                    builder.OpenElement(505, "div");
                    builder.AddAttribute(506, "class", "modal-footer");
                    builder.OpenElement(507, "button");
                    builder.AddAttribute(508, "type", "button");
                    builder.AddAttribute(509, "class", "btn btn-primary");
                    builder.AddAttribute(510, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        RenameTxt = string.Empty;
                        ShowRename = false;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(511, "<i class=\"fa fa-close\"></i> Cancel");
                    builder.CloseElement();
                    builder.AddMarkupContent(512, "\n                        ");
                    builder.AddMarkupContent(513, "<button type=\"button\" class=\"btn btn-warning\"><i class=\"fa fa-pencil\"></i> Rename</button>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowNewfolder)
                {
                    builder.OpenElement(514, "div");
                    builder.AddAttribute(515, "class", "modal fade show");
                    builder.AddAttribute(516, "role", "dialog");
                    builder.AddAttribute(517, "tabindex", "-1");
                    builder.AddAttribute(518, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1055;");
                    builder.AddAttribute(519, "aria-modal", "true");
                    builder.OpenElement(520, "div");
                    builder.AddAttribute(521, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(522, "div");
                    builder.AddAttribute(523, "class", "modal-content");
                    builder.OpenElement(524, "div");
                    builder.AddAttribute(525, "class", "modal-body");
                    builder.AddMarkupContent(526, "<h5 class=\"modal-title text-center\">Create New Folder</h5>\n                        <hr>\n                        ");
                    builder.OpenElement(527, "div");
                    builder.AddAttribute(528, "class", "form-group mb-3");
                    builder.AddMarkupContent(529, "<label>Folder Name</label>\n                            ");
                    builder.OpenElement(530, "input");
                    builder.AddAttribute(531, "type", "text");
                    builder.AddAttribute(532, "class", "form-control");
                    builder.AddAttribute(533, "value", BindConverter.FormatValue(NewfolderTxt));
                    builder.AddAttribute(534, "onchange", EventCallback.Factory.CreateBinder(this, value => NewfolderTxt = value, NewfolderTxt));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(535, "\n                    ");
                    builder.OpenElement(536, "div");
                    builder.AddAttribute(537, "class", "modal-footer");
                    builder.OpenElement(538, "button");
                    builder.AddAttribute(539, "type", "button");
                    builder.AddAttribute(540, "class", "btn btn-primary");
                    builder.AddAttribute(541, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        NewfolderTxt = string.Empty;
                        ShowNewfolder = false;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(542, "<i class=\"fa fa-close\"></i> Cancel");
                    builder.CloseElement();
                    builder.AddMarkupContent(543, "\n                        ");
                    builder.OpenElement(544, "button");
                    builder.AddAttribute(545, "type", "button");
                    builder.AddAttribute(546, "class", "btn btn-success active");
                    builder.AddAttribute(547, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NewFolder()));
                    builder.AddMarkupContent(548, "<i class=\"fa fa-plus-circle\"></i> Create");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowNewfile)
                {
                    builder.OpenElement(549, "div");
                    builder.AddAttribute(550, "class", "modal fade show");
                    builder.AddAttribute(551, "role", "dialog");
                    builder.AddAttribute(552, "tabindex", "-1");
                    builder.AddAttribute(553, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1055;");
                    builder.AddAttribute(554, "aria-modal", "true");
                    builder.OpenElement(555, "div");
                    builder.AddAttribute(556, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(557, "div");
                    builder.AddAttribute(558, "class", "modal-content");
                    builder.OpenElement(559, "div");
                    builder.AddAttribute(560, "class", "modal-body");
                    builder.AddMarkupContent(561, "<h5 class=\"modal-title text-center\">Create New File</h5>\n                        <hr>\n                        ");
                    builder.OpenElement(562, "div");
                    builder.AddAttribute(563, "class", "form-group mb-3");
                    builder.AddMarkupContent(564, "<label>File Name</label>\n                            ");
                    builder.OpenElement(565, "input");
                    builder.AddAttribute(566, "type", "text");
                    builder.AddAttribute(567, "class", "form-control");
                    builder.AddAttribute(568, "value", BindConverter.FormatValue(NewfileTxt));
                    builder.AddAttribute(569, "onchange", EventCallback.Factory.CreateBinder(this, value => NewfileTxt = value, NewfileTxt));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(570, "\n                    ");
                    builder.OpenElement(571, "div");
                    builder.AddAttribute(572, "class", "modal-footer");
                    builder.OpenElement(573, "button");
                    builder.AddAttribute(574, "type", "button");
                    builder.AddAttribute(575, "class", "btn btn-primary");
                    builder.AddAttribute(576, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        NewfileTxt = string.Empty;
                        ShowNewfile = false;
                        StateHasChanged();
                    }));
                    builder.AddMarkupContent(577, "<i class=\"fa fa-close\"></i> Cancel");
                    builder.CloseElement();
                    builder.AddMarkupContent(578, "\n                        ");
                    builder.OpenElement(579, "button");
                    builder.AddAttribute(580, "type", "button");
                    builder.AddAttribute(581, "class", "btn btn-success active");
                    builder.AddAttribute(582, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NewFile()));
                    builder.AddMarkupContent(583, "<i class=\"fa fa-plus-circle\"></i> Create");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                if (ShowVdoEditor)
                {
                    builder.OpenElement(584, "div");
                    builder.AddAttribute(585, "class", "modal fade show");
                    builder.AddAttribute(586, "role", "dialog");
                    builder.AddAttribute(587, "tabindex", "-1");
                    builder.AddAttribute(588, "style", "display: block; background-color:rgba(0, 0, 0,0.7);z-index: 1055;");
                    builder.AddAttribute(589, "aria-modal", "true");
                    builder.OpenElement(590, "div");
                    builder.AddAttribute(591, "class", "modal-dialog modal-dialog-centered");
                    builder.OpenElement(592, "div");
                    builder.AddAttribute(593, "class", "modal-content");
                    builder.OpenElement(594, "div");
                    builder.AddAttribute(595, "class", "modal-body");
                    builder.OpenElement(596, "h5");
                    builder.AddAttribute(597, "class", "modal-title text-center");
                    builder.AddMarkupContent(598, "\n                            Video Converter\n                            ");
                    builder.OpenElement(599, "button");
                    builder.AddAttribute(600, "type", "button");
                    builder.AddAttribute(601, "class", "close");
                    builder.AddAttribute(602, "data-dismiss", "modal");
                    builder.AddAttribute(603, "aria-label", "Close");
                    builder.AddAttribute(604, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ShowVdoEditor = false; }));
                    builder.AddMarkupContent(605, "<span aria-hidden=\"true\">×</span>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(606, "\n                        <hr>\n                        ");
                    // AVConverter receives the selected entry and the listed folder's path.
                    builder.OpenComponent<AVConverter>(607);
                    builder.AddAttribute(608, "FileEntry", SelectedEntry);
                    builder.AddAttribute(609, "Path", DE.Path);
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                // While minimized, the viewer stays in the tree and is only hidden with a class
                // and display:none. Its iframe or image therefore stays loaded and comes back as
                // it was when restored.
                if (ShowFilePopup)
                {
                    builder.OpenElement(610, "div");
                    builder.AddAttribute(611, "class", "modal fade show " + (MinimizedFilePopup ? "hidden" : ""));
                    builder.AddAttribute(612, "role", "dialog");
                    builder.AddAttribute(613, "tabindex", "-1");
                    builder.AddAttribute(614, "style", "display: " + (MinimizedFilePopup ? "none" : "block") + "; background-color:rgba(0, 0, 0,0.7);z-index: 1051;");
                    builder.AddAttribute(615, "aria-modal", "true");
                    builder.OpenElement(616, "div");
                    builder.AddAttribute(617, "class", "modal-dialog preview-file-ex modal-dialog-centered");
                    builder.OpenElement(618, "div");
                    builder.AddAttribute(619, "class", "modal-content");
                    builder.OpenElement(620, "div");
                    builder.AddAttribute(621, "class", "modal-header");
                    builder.AddMarkupContent(622, "<h6 class=\"modal-title\">View File</h6>\n                        ");
                    builder.OpenElement(623, "div");
                    builder.AddAttribute(624, "class", "btn-group close");
                    builder.AddAttribute(625, "role", "group");
                    builder.AddAttribute(626, "aria-label", "Close");
                    builder.OpenElement(627, "button");
                    builder.AddAttribute(628, "type", "button");
                    builder.AddAttribute(629, "class", "btn btn-light");
                    builder.AddAttribute(630, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PutShowModelIntoTaskbar()));
                    builder.AddMarkupContent(631, "<i class=\"fa fa-minus\"></i>");
                    builder.CloseElement();
                    builder.AddMarkupContent(632, "\n                            ");
                    builder.OpenElement(633, "button");
                    builder.AddAttribute(634, "type", "button");
                    builder.AddAttribute(635, "class", "btn btn-danger");
                    builder.AddAttribute(636, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        // ShowingUrl is cleared along with the flags, so the header's restore
                        // button has nothing left to show.
                        ShowFilePopup = false;
                        ShowingUrl = null;
                        MinimizedFilePopup = false;
                    }));
                    builder.AddMarkupContent(637, "<i class=\"fa fa-close\"></i>");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(638, "\n                    ");
                    builder.OpenElement(639, "div");
                    builder.AddAttribute(640, "class", "modal-body");
                    builder.AddAttribute(641, "style", "padding:0px !important;");
                    if (ShowingType == FSFileAttrib.Image)
                    {
                        builder.AddMarkupContent(642, "<button class=\"btn btn-primary pull-right\" onclick=\"InitPhotoEditor()\" style=\"position:relative; top:0; \">edit</button>\n                            ");
                        builder.OpenElement(643, "img");
                        builder.AddAttribute(644, "class", "image-view");
                        builder.AddAttribute(645, "id", "image-view");
                        builder.AddAttribute(646, "src", ShowingUrl);
                        builder.AddAttribute(647, "style", "width:100%;position:relative; top:0;");
                        builder.CloseElement();
                        builder.AddMarkupContent(648, "\n                            <div id=\"photo-edit-area\"></div>");
                    }
                    else
                    {
                        builder.OpenElement(649, "iframe");
                        builder.AddAttribute(650, "src", ShowingUrl);
                        builder.AddAttribute(651, "style", "width:100%; height:100%; border-width: 0px;");
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            if (!authed)
            {
                builder.OpenElement(652, "h4");
                builder.AddContent(653, msg);
                builder.CloseElement();
            }
        }
        /// <summary>
        /// The folder normally comes from the query string rather than a route segment. The query
        /// is unescaped and stripped of surrounding double quotes, so "/explorer?%2Fhome%2Fuser"
        /// gives "/home/user". A URL that fails to parse sets msg "2", shown as Invalid Path.
        /// </summary>
        protected override void OnInitialized()
        {
            Failed = false;
            // Subscribed here and removed in Dispose, so a disposed explorer no longer reacts to
            // navigation.
            NavMan.LocationChanged += LocationChanged;
            if (Path == null)
            {
                try
                {
                    var uri = new Uri(NavMan.Uri).Query.TrimStart('?');
                    Path = Uri.UnescapeDataString(uri.TrimStart('?')).Trim('"');
                }
                catch (Exception err)
                {
                    Console.WriteLine("Path error " + err.Message);
                    msg = "2";
                    Path = "/\\";
                }
            }
            // A null user leaves authed false and returns before loading. OnAfterRenderAsync then
            // tries the cookie.
            usr = Userdata.Auth();
            if (usr == null)
            {
                msg = "0";
                authed = false;
                return;
            }
            LoadDir();
            base.OnInitialized();
        }
        /// <summary>
        /// Removes the handler added in OnInitialized.
        /// </summary>
        public void Dispose() => NavMan.LocationChanged -= LocationChanged;
        /// <summary>
        /// Handles URL changes that happen outside this component, such as back and forward.
        /// Everything after the first '?' is the path. A URL without a query leaves the current
        /// folder as it is.
        /// </summary>
        private void LocationChanged(object sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e)
        {
            var uri = e.Location;
            int k = uri.IndexOf('?');
            if (k == -1)
            {
                return;
            }
            var lcp = Uri.UnescapeDataString(uri.Substring(k + 1));
            // Only a path that differs from Path triggers a load; navigations started by
            // NavigateAbs already set Path.
            if (lcp != Path)
            {
                Core.Log("cd lcp " + lcp + " \t Path " + Path);
                Path = lcp;
                LoadDir();
            }
        }
        /// <summary>
        /// Starts as "`" so that the first LoadDir call does not match it and skip the load. It
        /// records the path actually listed, which the breadcrumb uses, while Path may already
        /// point elsewhere.
        /// </summary>
        private string LoadedPath = "`";
        /// <summary>
        /// Lists Path unless it is already the loaded path. Refresh forces a reload of the same
        /// path, as after creating a folder or file. Read permission is checked before anything is
        /// listed, and a denial switches to the unauthenticated view with the not-authorized
        /// message.
        /// </summary>
        private async void LoadDir(bool Refresh = false)
        {
            if (!Refresh)
            {
                if (LoadedPath == Path)
                {
                    return;
                }
            }
            // LoadedPath is set before the permission check. A denied path is not tried again
            // until Path changes or Refresh is passed.
            LoadedPath = Path;
            if (usr != null && usr.Validate(Path, FSPermission.Read))
            {
                authed = true;
                Failed = false;
                msg = "";
            }
            else
            {
                msg = "You are not authorized to view this content";
                authed = false;
                Failed = true;
                return;
            }
            // A Path of the form "?term?folder" is a search, and the text between the two question
            // marks becomes the search box value. For "?abc?/music", TxtSearch is "abc". A leading
            // '?' with no second one, or a plain folder path, clears the box.
            if (Path.StartsWith('?'))
            {
                var pt = Path.TrimStart('?').Split('?', 2);
                if (pt.Length == 2)
                {
                    TxtSearch = pt[0];
                }
                else
                {
                    TxtSearch = "";
                }
            }
            else
            {
                TxtSearch = "";
            }
            try
            {
                // ListFiles yields successive snapshots of the listing, and the loop awaits
                // between them, so the user can navigate while it runs. lpath keeps the path this
                // run started with. Once Path has moved on, the remaining snapshots are dropped
                // instead of overwriting the new folder's listing.
                var lpath = Path;
                foreach (var de in FSService.ListFiles(lpath, usr))
                {
                    if (Path != lpath)
                    {
                        break;
                    }
                    if (DE != null)
                    {
                        // A render happens only when the file or subfolder count differs from the
                        // previous snapshot, and only after a 500 ms pause. A result that grows
                        // over many snapshots therefore does not re-render on every one. The
                        // render after the loop shows the final snapshot.
                        if (DE.Files.Count != de.Files.Count || DE.SubDirs.Count != de.SubDirs.Count)
                        {
                            await Task.Delay(500);
                            StateHasChanged();
                        }
                    }
                    // DE always ends up as the last snapshot enumerated for this path.
                    DE = de;
                }
            }
            catch (Exception err)
            {
                // Any listing error leaves an empty listing with msg "1", which the table shows as
                // Folder Access Denied.
                System.Console.WriteLine("Explore LoadDir error " + Path + " >> " + err.Message);
                DE = new DirectoryEntries();
                msg = "1";
                Failed = true;
                Core.Log(msg);
            }
            StateHasChanged();
        }
        /// <summary>
        /// JS interop is only available once the component has rendered. For that reason, cookie
        /// sign-in, the first load and the DrawUI script call all run here on the first render.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await TryAuth();
                // If TryAuth already loaded the folder through ResetDefault, LoadedPath matches
                // and this call returns at once.
                LoadDir();
                await JSRuntime.InvokeVoidAsync("DrawUI");
            }
            try
            {
                // Every render re-reads Path from the address bar, so Path follows the URL even
                // when no LocationChanged came. A query that fails to parse is ignored and leaves
                // Path as it was.
                var uri = new Uri(NavMan.Uri).Query.TrimStart('?');
                Path = Uri.UnescapeDataString(uri.TrimStart('?')).Trim('"');
            }
            catch (Exception)
            {

            }
            await base.OnAfterRenderAsync(firstRender);
        }
        /// <summary>
        /// Acts only while not authenticated. A token in the "ut" cookie that Core.AuthToken
        /// accepts signs the user in, stores the token on Userdata and loads the folder. Otherwise
        /// the browser is sent to the root page with a full reload, carrying "explorer?" and the
        /// escaped path in the query.
        /// </summary>
        private async Task TryAuth()
        {
            if (!authed)
            {
                string cookie = null;
                if ((cookie = await JSRuntime.InvokeAsync<string>("GetCookie", "ut")) != null)
                {
                    var tmpusr = Core.AuthToken(cookie);
                    if (tmpusr != null)
                    {
                        usr = tmpusr;
                        Userdata.Token = usr.Token(0);
                        Core.Log("Explorer Success : Auth Token cookie");
                        ResetDefault();
                        StateHasChanged();
                        return;
                    }
                }
                Core.Log("Explorer Failed : Auth Token cookie");
                NavMan.NavigateTo("/?explorer?" + Uri.EscapeDataString(Path), true);
            }
        }
        /// <summary>
        /// Runs after cookie sign-in: marks the view as authenticated and loads the folder.
        /// </summary>
        private void ResetDefault()
        {
            authed = true;
            Failed = false;
            LoadDir();
        }
        /// <summary>
        /// Clears the share link so the previous entry's link is not offered for this one. Details
        /// are read from disk at selection time, from the listed folder plus the entry name.
        /// </summary>
        public void SelectEntry(FSEntry fse, bool IsFile)
        {
            SelectedEntry = fse;
            IsSelectedFile = IsFile;
            fileHashLink = null;
            if (IsFile)
            {
                SelDirectoryInfo = null;
                SelFileInfo = FSService.GetFileInfo(System.IO.Path.Combine(DE.Path, fse.Name));
            }
            else
            {
                SelFileInfo = null;
                SelDirectoryInfo = FSService.GetDirectoryInfo(System.IO.Path.Combine(DE.Path, fse.Name));
            }
        }
        /// <summary>
        /// Without a selection, the icon class falls back to "i-" plus the name of
        /// FSFileAttrib.Other, giving "i-Other".
        /// </summary>
        private string GetSelectedIcon()
        {
            if (SelectedEntry != null)
            {
                return SelectedEntry.IconicTypeCSS;
            }
            return "i-" + FSFileAttrib.Other.ToString();
        }
        private FSEntry SelectedEntry { get; set; }
        private bool IsSelectedFile { get; set; }
        FileInfo SelFileInfo { get; set; }
        DirectoryInfo SelDirectoryInfo { get; set; }
        private DirectoryEntries DE { get; set; }
        /// <summary>
        /// Forces a render whenever the parent sets parameters.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            StateHasChanged();
        }
        /// <summary>
        /// Names are relative to the listed folder, DE.Path.
        /// </summary>
        public void Navigate(string name)
        {
            fileHashLink = "";
            NavigateAbs(System.IO.Path.Combine(DE.Path, name));
        }
        /// <summary>
        /// Path is assigned before navigating, so the LocationChanged that follows finds an equal
        /// value and does not load a second time. NavigateTo without a forced load keeps this
        /// component alive. The whole path is escaped as one query value, so separators and '?'
        /// inside it survive the URL. LoadDir then loads it directly.
        /// </summary>
        public void NavigateAbs(string path)
        {
            Path = path;
            NavMan.NavigateTo("explorer?" + Uri.EscapeDataString(path), false);
            LoadDir();
            StateHasChanged();
        }
        /// <summary>
        /// Rewrites Path to add, replace or drop the search prefix, then navigates. With Path
        /// "/music", typing "abc" gives "?abc?/music", changing it to "ab" gives "?ab?/music", and
        /// clearing the box gives "/music" again. It navigates even when Path ends up unchanged.
        /// </summary>
        public void SearchFiles()
        {
            if (Path.StartsWith('?'))
            {
                var pt = Path.TrimStart('?').Split('?', 2);
                if (pt.Length == 2)
                {
                    if(string.IsNullOrEmpty(TxtSearch))
                    {
                        Path = pt[1];
                    }
                    else
                    {
                        Path = "?" + TxtSearch + "?" + pt[1];
                    }
                }
                else
                {
                    // A leading '?' with no second one has no folder part to keep, so only the
                    // search text is cleared.
                    TxtSearch = "";
                }                
            }
            else if (!string.IsNullOrEmpty(TxtSearch))
            {
                Path = "?" + TxtSearch + "?" + Path;
            }
            NavigateAbs(Path);
        }
        /// <summary>
        /// Walks up at most 10 parent levels and opens the first one the user may read. If none
        /// qualifies, it goes home.
        /// </summary>
        public void NavigateBack()
        {
            fileHashLink = "";
            var pt = Path;
            for (int i = 0; i < 10; i++)
            {
                pt = FSService.ParentDir(pt);
                if (usr.Validate(pt, FSPermission.Read))
                {
                    NavigateAbs(pt);
                    return;
                }
            }
            NavigateHome();
        }
        public void NavigateHome()
        {
            fileHashLink = "";
            // Home is the fixed path "/--", which goes through NavigateAbs like any other path.
            NavigateAbs("/--");
        }
        public void NavigateText()
        {
            fileHashLink = "";
            NavigateAbs(FSService.NavigateText(Path));
        }
        /// <summary>
        /// With EnableFilePopup the file opens in the viewer, with the type checked in the order
        /// Document, Image, Video, Audio, Text. An entry that matches more than one type gets the
        /// first. Without it the browser leaves this page for the matching endpoint, and other
        /// types open in a new tab.
        /// </summary>
        public void NavigateFile(FSEntry fse, bool EnableFilePopup = true)
        {
            fileHashLink = "";
            // The popup state is reset first, so a previous file's viewer does not linger.
            ShowFilePopup = true;
            MinimizedFilePopup = false;
            ShowingUrl = null;
            if (EnableFilePopup)
            {
                if (fse.CheckIs(FSFileAttrib.Document))
                {
                    OpenPopupViewer(FSFileAttrib.Document, fse);
                }
                else if (fse.CheckIs(FSFileAttrib.Image))
                {
                    OpenPopupViewer(FSFileAttrib.Image, fse);
                }
                else if (fse.CheckIs(FSFileAttrib.Video))
                {
                    OpenPopupViewer(FSFileAttrib.Video, fse);
                }
                else if (fse.CheckIs(FSFileAttrib.Audio))
                {
                    OpenPopupViewer(FSFileAttrib.Audio, fse);
                }
                else if (fse.CheckIs(FSFileAttrib.Text))
                {
                    OpenPopupViewer(FSFileAttrib.Text, fse);
                }
                else
                {
                    OpenPopupViewer(FSFileAttrib.Other, fse);
                }
                return;
            }
            // Both parts are escaped separately: "a b.png" in "/pics" gives
            // "OpenStream/a%20b.png?%2Fpics%2Fa%20b.png".
            var pt = Uri.EscapeDataString(System.IO.Path.Combine(DE.Path, fse.Name));
            var flnm = Uri.EscapeDataString(fse.Name);
            if (fse.CheckIs(FSFileAttrib.Image | FSFileAttrib.Document))
            {
                NavMan.NavigateTo("OpenStream/" + flnm + "?" + pt, true);
            }
            else if (fse.CheckIs(FSFileAttrib.Video))
            {
                NavMan.NavigateTo("PlayVideo/" + flnm + "?" + pt, true);
            }
            else if (fse.CheckIs(FSFileAttrib.Audio))
            {
                NavMan.NavigateTo("PlayAudio/" + flnm + "?" + pt, true);
            }
            else if (fse.CheckIs(FSFileAttrib.Text))
            {

                NavMan.NavigateTo("OpenStream/" + flnm + "?" + pt, true);
            }
            else
            {
                OpenInNewTab("OpenFile/" + flnm + "?" + pt);
            }
        }
        private bool ShowFilePopup { get; set; }
        private bool MinimizedFilePopup { get; set; }
        private FSFileAttrib ShowingType { get; set; }
        private string ShowingUrl { get; set; }
        /// <summary>
        /// The URL is made absolute with BaseUri because it becomes an iframe or img src. Types
        /// without a viewer close the popup and open the file through OpenFile in a new tab.
        /// </summary>
        public void OpenPopupViewer(FSFileAttrib T, FSEntry fse)
        {
            var pt = Uri.EscapeDataString(System.IO.Path.Combine(DE.Path, fse.Name));
            var flnm = Uri.EscapeDataString(fse.Name);
            ShowFilePopup = true;
            MinimizedFilePopup = false;
            ShowingUrl = null;
            ShowingType = T;
            switch (T)
            {
                case FSFileAttrib.Image:
                case FSFileAttrib.Document:
                    ShowingUrl = NavMan.BaseUri + "OpenStream/" + flnm + "?" + pt;
                    break;
                case FSFileAttrib.Video:
                    ShowingUrl = NavMan.BaseUri + "PlayVideo/" + flnm + "?" + pt;
                    break;
                case FSFileAttrib.Audio:
                    ShowingUrl = NavMan.BaseUri + "PlayAudio/" + flnm + "?" + pt;
                    break;
                case FSFileAttrib.Text:
                    ShowingUrl = NavMan.BaseUri + "OpenStream/" + flnm + "?" + pt;
                    break;
                default:
                    ShowFilePopup = false;
                    ShowingUrl = null;
                    ShowingType = FSFileAttrib.Other;
                    OpenInNewTab("OpenFile/" + flnm + "?" + pt);
                    break;
            }
        }
        /// <summary>
        /// Minimizing keeps ShowFilePopup true, so the viewer stays rendered but hidden, and the
        /// header shows the restore button.
        /// </summary>
        public void PutShowModelIntoTaskbar()
        {
            ShowFilePopup = true;
            MinimizedFilePopup = true;
        }
        /// <summary>
        /// With no URL there is nothing to show again, so restoring closes the popup instead.
        /// </summary>
        public void ShowMinimizedPopup()
        {
            if (string.IsNullOrEmpty(ShowingUrl))
            {
                ShowFilePopup = false;
                MinimizedFilePopup = false;
                return;
            }
            ShowFilePopup = true;
            MinimizedFilePopup = false;
        }
        /// <summary>
        /// Uses the same name-and-path URL form as NavigateFile, through OpenFile in a new tab.
        /// </summary>
        public void DownloadFile(FSEntry fse)
        {
            var pt = Uri.EscapeDataString(System.IO.Path.Combine(DE.Path, fse.Name));
            var flnm = Uri.EscapeDataString(fse.Name);
            OpenInNewTab("OpenFile/" + flnm + "?" + pt);
        }
        /// <summary>
        /// Same as DownloadFile, for an entry listed under SDE instead of the current folder.
        /// </summary>
        public void DownloadFileSubDir(FSEntry fse, DirectoryEntries SDE)
        {
            var pt = Uri.EscapeDataString(System.IO.Path.Combine(SDE.Path, fse.Name));
            var flnm = Uri.EscapeDataString(fse.Name);
            OpenInNewTab("OpenFile/" + flnm + "?" + pt);
        }
        /// <summary>
        /// Opens one tab per file, 200 ms apart. Subfolders are handled only after the folder's own
        /// files. Their calls are async void and not awaited, so with Rec all subfolders start
        /// together and their downloads interleave.
        /// </summary>
        public async void DownloadDir(FSEntry fse, bool Rec = false)
        {
            string lPath = System.IO.Path.Combine(DE.Path, fse.Name);
            var dt = FSService.ListAllFiles(lPath, usr);
            foreach (var f in dt.Files)
            {
                DownloadFileSubDir(f, dt);
                await Task.Delay(200);
            }
            if (Rec)
            {
                foreach (var d in dt.SubDirs)
                {
                    DownloadSubDir(dt, d, Rec);
                }
            }
        }
        /// <summary>
        /// Recursion step for DownloadDir. It is reached only with Rec true and passes it on.
        /// </summary>
        private async void DownloadSubDir(DirectoryEntries SDE, FSEntry fse, bool Rec = false)
        {
            string lPath = System.IO.Path.Combine(SDE.Path, fse.Name);
            var dt = FSService.ListAllFiles(lPath, usr);
            foreach (var f in dt.Files)
            {
                DownloadFileSubDir(f, dt);
                await Task.Delay(200);
            }
            if (Rec)
            {
                foreach (var d in dt.SubDirs)
                {
                    DownloadSubDir(dt, d, Rec);
                }
            }
        }
        /// <summary>
        /// The parameter hides the Path property inside this method; the "OpenNew" script function
        /// opens the tab.
        /// </summary>
        public async void OpenInNewTab(string Path)
        {
            await JSRuntime.InvokeVoidAsync("OpenNew", Path);
        }
        /// <summary>
        /// Registers the file's full path with HashLinks and returns an absolute "hlnk/&lt;escaped
        /// name&gt;?&lt;hash&gt;" URL.
        /// </summary>
        public string FileHashLink(FSEntry fse)
        {
            var fn = System.IO.Path.Combine(DE.Path, fse.Name);
            var flnm = Uri.EscapeDataString(fse.Name);
            var Hash = HashLinks.AddFile(fn, 2);
            return NavMan.BaseUri + "hlnk/" + flnm + "?" + Hash;
        }
        /// <summary>
        /// Read permission is checked before the folder is registered, and a denial returns a text
        /// in place of the link. lang selects the script variant, "bash" or "cmd". The result is
        /// relative to the site root.
        /// </summary>
        public string GetHashedDirectory(FSEntry fse, string lang)
        {
            var fn = System.IO.Path.Combine(DE.Path, fse.Name);
            var flnm = Uri.EscapeDataString(fse.Name);
            if (!usr.Validate(fn, FSPermission.Read))
            {
                return "Access Denided!";
            }
            var Hash = HashLinks.AddDirectory(new HashedDirectory(fn, NavMan.BaseUri, 1, lang));
            return "hlnk/" + flnm + "?" + Hash;
        }
        /// <summary>
        /// Prefixes BaseUri; true asks for the bash variant and false for cmd.
        /// </summary>
        public string GetHashedDirectoryURL(FSEntry fse,bool IsBash)
        {
            return NavMan.BaseUri  +  GetHashedDirectory(fse,IsBash?"bash":"cmd");
        }
        /// <summary>
        /// A blank name returns early and leaves the dialog open. Otherwise the dialog closes and
        /// the name resets whether or not creation succeeded. Only a success reloads, with Refresh
        /// set because the path has not changed.
        /// </summary>
        private void NewFolder()
        {
            if (string.IsNullOrWhiteSpace(NewfolderTxt))
            {
                return;
            }
            var fr = FSService.NewFolder(System.IO.Path.Combine(DE?.Path, NewfolderTxt), usr);
            if (fr.Success)
            {
                LoadDir(true);
            }
            NewfolderTxt = "New Folder";
            ShowNewfolder = false;
        }
        /// <summary>
        /// Same flow as NewFolder, for a file.
        /// </summary>
        private void NewFile()
        {
            if (string.IsNullOrWhiteSpace(NewfileTxt))
            {
                return;
            }
            var fr = FSService.NewFile(System.IO.Path.Combine(DE?.Path, NewfileTxt), usr);
            if (fr.Success)
            {
                LoadDir(true);
            }
            NewfileTxt = "New File.txt";
            ShowNewfile = false;
        }
        /// <summary>
        /// Each crumb's key is the escaped path from the root up to that segment, ready to append
        /// to "explorer?". With '/' as the separator, "/home/user" gives "%2Fhome%2F" → "home" and
        /// "%2Fhome%2Fuser%2F" → "user". Empty segments from leading or doubled separators are
        /// skipped, so a null or root-only path gives no crumbs and the bar shows Root. Keys cannot
        /// repeat, because each one extends the previous.
        /// </summary>
        private Dictionary<string, string> PathToBreadCrumb(string path)
        {
            var BC = new Dictionary<string, string>();
            var PBC = "%2F";
            if (path != null)
            {
                foreach (var i in path.Split(System.IO.Path.DirectorySeparatorChar))
                {
                    if (!string.IsNullOrWhiteSpace(i))
                    {
                        PBC += i;
                        PBC += "%2F";
                        BC.Add(PBC, i);
                    }
                }
            }
            return BC;
        }
    }
}
