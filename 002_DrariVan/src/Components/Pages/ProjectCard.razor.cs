/*
 * Renders one project as a clickable summary card in a hand-built Blazor render tree, showing
 * address, thumbnail, dates, status notes, elapsed days, labels, comments and completion state.
 * The card either receives a ready Project from its parent or, when reached through its route,
 * loads one by ProjectId during initialisation; until Project is set, only a spinner is drawn.
 * Most blocks share one callback that navigates to the project's edit page. The latest chat
 * comment is shown inline, and the private _showCommentsPopup flag, flipped by mouse enter and
 * leave, decides whether the full comment history is drawn above it on the next render.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syrizo.Models;
using SyrizoCore.Helpers;
using DrariVan.Services;
using Radzen;
using Radzen.Blazor;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

namespace DrariVan.Components.Pages
{
    /// <summary>
    /// The int constraint means a path segment that does not parse as an integer does not match
    /// this route. When the card is used as a child, ProjectId is left at 0 and Project is supplied
    /// directly.
    /// </summary>
    [Route("/projects/{ProjectId:int}")]
    public class ProjectCard : ComponentBase
    {
        [Inject]
        private IJSRuntime aJSRuntime { get; set; }

        [Inject]
        private UserManager UserManager { get; set; }

        [Inject]
        private SyrizoApi SyrizoApi { get; set; }

        [Parameter]
        public int ProjectId { get; set; }
        [Parameter]
        public Project Project { get; set; }
        [Parameter]
        public List<Label> Labels { get; set; }
        [Parameter]
        public List<Syrizo.Models.Status> Statuses { get; set; }

        [Inject]
        NavigationManager NavigationManager { get; set; }

        private int zoom = 15;
        private bool isFirstRender = true;

        string colorString;
        Color bgColor;
        private string style;

        /// <summary>
        /// Emitted as the first node of every render, this markup pulls in the card, button and
        /// column stylesheets plus an icon font. It also defines two window functions that JS
        /// interop can invoke by name: one returns the id of the element under given client
        /// coordinates, or an empty string, and the other scrolls an element to its bottom.
        /// </summary>
        private const string HeadMarkup =
            "<head><link rel=\"stylesheet\" href=\"css/card.css\">\n" +
            "    <link rel=\"stylesheet\" href=\"css/custombuttons.css\">\n" +
            "    <link rel=\"stylesheet\" href=\"css/columns.css\">\n" +
            "    <link rel=\"stylesheet\" href=\"https://cdnjs.cloudflare.com/ajax/libs/font-awesome/4.7.0/css/font-awesome.min.css\">\n" +
            "    <script>\n" +
            "        window.getClickedElementIdFromCoordinates = function (clientX, clientY) {\n" +
            "        // Get the element at the given mouse coordinates (clientX, clientY)\n" +
            "        const element = document.elementFromPoint(clientX, clientY);\n\n" +
            "        // Return the id of the clicked element (or an empty string if there's no id)\n" +
            "        return element ? element.id : \"\";\n" +
            "        };\n" +
            "    </script>\n" +
            "    <script>\n" +
            "        window.scrollToBottom = function (elementId) {\n" +
            "            const el = document.getElementById(elementId);\n" +
            "            if (el) el.scrollTop = el.scrollHeight;\n" +
            "        };\n" +
            "    </script></head>";

        /// <summary>
        /// Each builder call carries a literal sequence number that Blazor uses to match nodes
        /// between renders. The numbers must stay fixed per source line and rise in source order.
        /// Numbers inside loops repeat on every pass, which is expected. A new node needs its own
        /// unused number rather than a shifted range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, HeadMarkup);

            // While OnInitializedAsync is still awaiting the API, the first render sees a null
            // Project. It draws an indeterminate spinner and returns before anything dereferences
            // Project.
            if (Project == null)
            {
                builder.OpenComponent<RadzenProgressBarCircular>(1);
                builder.AddComponentParameter(2, "Value", 100d);
                builder.AddComponentParameter(3, "ShowValue", false);
                builder.AddComponentParameter(4, "Mode", ProgressBarMode.Indeterminate);
                builder.CloseComponent();
                return;
            }

            // One callback instance is shared by every clickable block below, so clicking almost
            // anywhere on the card opens the edit page.
            var editCallback = EventCallback.Factory.Create<MouseEventArgs>(this, EditProject);

            // The fixed 300px width and position:relative matter because the comment popup further
            // down is positioned absolutely against ancestors.
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card");
            builder.AddAttribute(7, "style", "width:300px; min-height:200px; position:relative");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "container");
            builder.AddAttribute(10, "style", "padding-bottom:12px;");

            // Address header
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "style", "display: inline;");
            builder.OpenElement(13, "p");
            builder.AddAttribute(14, "onclick", editCallback);
            builder.AddAttribute(15, "style", "font-size:14px;width:85%;height:30px;");
            builder.OpenElement(16, "b");
            // The header reads as the address followed by the city in parentheses and then the
            // post code, for example "Main 5 (Athens) 10431".
            builder.AddContent(17, Project.Address);
            builder.AddContent(18, " (");
            builder.AddContent(19, Project.City);
            builder.AddContent(20, ") ");
            builder.AddContent(21, Project.PostCode);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(22, "\n            ");

            // Thumbnail
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "onclick", editCallback);
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "style", "display: flex; justify-content: center; align-items: center;");
            // A project without a thumbnail falls back to a bundled placeholder image. This keeps
            // every card the same shape.
            if (Project.Thumbnail != null)
            {
                builder.OpenComponent<RadzenImage>(27);
                builder.AddComponentParameter(28, "Path", Project.Thumbnail.GetImageUrl);
                builder.AddComponentParameter(29, "Style", "max-height: 100px; width: auto; ");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<RadzenImage>(30);
                builder.AddComponentParameter(31, "Path", "images/noimageimage.png");
                builder.AddComponentParameter(32, "Style", "max-height: 100px; width: auto; ");
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(33, "\n            ");

            // SR
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "onclick", editCallback);
            builder.OpenElement(36, "p");
            builder.AddAttribute(37, "onclick", editCallback);
            builder.AddAttribute(38, "style", "font-size:13px; top:10px;");
            builder.AddContent(39, Project.SR);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(40, "\n            ");

            builder.OpenElement(41, "div");
            builder.AddAttribute(42, "style", "margin-top:-10px;");

            // Each date line appears only when the matching nullable date has a value. Dates are
            // formatted day first with a four-digit year.
            if (Project.AutopsyAppointmentDate.HasValue)
            {
                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "onclick", editCallback);
                builder.OpenElement(45, "a");
                builder.AddAttribute(46, "style", "font-size:12px;background-color:lightgray");
                builder.AddMarkupContent(47, "Ημερ/νία ραντεβού αυτοψίας: ");
                builder.AddContent(48, Project.AutopsyAppointmentDate.Value.ToString("dd/MM/yyyy"));
                builder.CloseElement();
                builder.CloseElement();
            }

            if (Project.ConstructionDate.HasValue)
            {
                var constructionDate = Project.ConstructionDate.Value;
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "onclick", editCallback);
                builder.OpenElement(51, "a");
                builder.AddAttribute(52, "style", "font-size:12px; background-color:#B5D4F4; color:#0C447C;");
                builder.AddMarkupContent(53, "\n                            Ημερ/νία κατασκευής: ");
                builder.AddContent(54, constructionDate.ToString("dd/MM/yyyy"));
                // The time is appended only when the value is not exactly midnight, so a midnight
                // value reads as a date-only entry. For example, 14:30 on a given day adds a
                // no-break space and "14:30" after the date.
                if (constructionDate.TimeOfDay != TimeSpan.Zero)
                {
                    builder.OpenElement(55, "span");
                    builder.AddContent(56, "\u00A0");
                    builder.AddContent(57, constructionDate.ToString("HH:mm"));
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.CloseElement();
            }

            // A non-empty SourceStatus shows the original status text followed by a bold LastDrop
            // marker. Only when SourceStatus is empty does a non-empty LastDrop list produce the
            // bold marker on its own.
            if (!string.IsNullOrEmpty(Project.SourceStatus))
            {
                builder.OpenElement(58, "div");
                builder.AddAttribute(59, "onclick", editCallback);
                builder.OpenElement(60, "a");
                builder.AddAttribute(61, "style", "font-size:12px;background-color:antiquewhite");
                builder.AddMarkupContent(62, "Αρχικό status: ");
                builder.AddContent(63, Project.SourceStatus);
                builder.AddContent(64, " - ");
                builder.AddMarkupContent(65, "<b>LastDrop</b>");
                builder.CloseElement();
                builder.CloseElement();
            }
            else if (Project.LastDrop.Count > 0)
            {
                builder.OpenElement(66, "div");
                builder.AddAttribute(67, "onclick", editCallback);
                builder.AddMarkupContent(68, "<b>LastDrop</b>");
                builder.CloseElement();
            }

            // Days passed and labels
            builder.OpenElement(69, "div");
            builder.AddAttribute(70, "onclick", editCallback);
            // The days counter is coloured only for status ID 3: more than 10 days is red and 10
            // or fewer is green-yellow. For example, 11 shows red and 10 shows green. Any other
            // status shows the count uncoloured.
            if (Project.Status.ID == 3)
            {
                if (Project.DaysPassed > 10)
                {
                    builder.OpenElement(71, "a");
                    builder.AddAttribute(72, "style", "font-size:14px;background-color:red;margin-right:2px;");
                    builder.AddMarkupContent(73, "Ημέρες ");
                    builder.AddContent(74, Project.DaysPassed);
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(75, "a");
                    builder.AddAttribute(76, "style", "font-size:14px;background-color:greenyellow;margin-right:2px;");
                    builder.AddMarkupContent(77, "Ημέρες ");
                    builder.AddContent(78, Project.DaysPassed);
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(79, "a");
                builder.AddAttribute(80, "style", "font-size:14px;margin-right:2px;");
                builder.AddMarkupContent(81, "Ημέρες ");
                builder.AddContent(82, Project.DaysPassed);
                builder.CloseElement();
            }
            // Every label attached to the project becomes a coloured chip. A null label still
            // renders, with the fallback style from getStyle and no text, because the
            // null-conditional name yields null content.
            foreach (var projectLabel in Project.Labels)
            {
                builder.OpenElement(83, "span");
                builder.AddAttribute(84, "style", getStyle(projectLabel.Label));
                builder.AddContent(85, projectLabel.Label?.Name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(86, "\n                ");

            // Project comments
            builder.OpenElement(87, "div");
            builder.AddAttribute(88, "onclick", editCallback);
            builder.OpenElement(89, "a");
            builder.AddAttribute(90, "style", "font-size:14px;");
            builder.AddContent(91, Project.Comments);
            builder.CloseElement();
            builder.CloseElement();

            // Latest chat comment with popup history
            var latestComment = Project.CommentsChat.OrderByDescending(c => c.CreatedAt).FirstOrDefault();

            // The latest comment is chosen by descending CreatedAt. With equal timestamps, the one
            // earliest in the list wins, because LINQ ordering is stable.
            builder.OpenElement(92, "div");
            // Because ComponentBase re-renders after an event callback, entering the block redraws
            // the card with the history popup. Leaving it redraws without the popup.
            builder.AddAttribute(93, "onmouseenter", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showCommentsPopup = true));
            builder.AddAttribute(94, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => _showCommentsPopup = false));
            builder.AddAttribute(95, "style", "position:relative; cursor:default;");
            if (latestComment == null)
            {
                builder.AddMarkupContent(96, "<span style=\"font-size:12px; color:var(--rz-text-tertiary-color); font-style:italic;\">\n                            Δεν υπάρχουν σχόλια\n                        </span>");
            }
            else
            {
                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "style", "display:flex; align-items:center; gap:6px; overflow:hidden;");
                builder.OpenElement(99, "div");
                // The avatar circle takes its background and text colours from the same hash
                // index, so each user name keeps one matching colour pair on both the inline line
                // and the popup.
                builder.AddAttribute(100, "style",
                    "width:20px; height:20px; border-radius:50%; flex-shrink:0;\n                                        background:" + GetAvatarBg(latestComment.UserName) +
                    ";\n                                        color:" + GetAvatarFg(latestComment.UserName) +
                    ";\n                                        display:flex; align-items:center; justify-content:center;\n                                        font-size:9px; font-weight:500;");
                builder.AddContent(101, GetInitials(latestComment.UserName));
                builder.CloseElement();
                builder.AddMarkupContent(102, "\n                            ");
                builder.OpenElement(103, "span");
                builder.AddAttribute(104, "style", "font-size:12px; color:var(--rz-text-color);\n                                         white-space:nowrap; overflow:hidden; text-overflow:ellipsis; flex:1;");
                builder.AddContent(105, latestComment.Text);
                builder.CloseElement();
                builder.AddMarkupContent(106, "\n                            ");
                builder.OpenElement(107, "span");
                builder.AddAttribute(108, "style", "font-size:11px; color:var(--rz-text-tertiary-color); flex-shrink:0;");
                builder.AddContent(109, GetRelativeTime(latestComment.CreatedAt));
                builder.CloseElement();
                builder.CloseElement();
            }

            // The popup is drawn only while hovered and only when there is at least one comment.
            // Its bottom:calc(100% + 6px) places it above the comment row. It is widened 8px on
            // each side and scrolls past 260px.
            if (_showCommentsPopup && Project.CommentsChat.Any())
            {
                builder.OpenElement(110, "div");
                builder.AddAttribute(111, "style",
                    "position:absolute; bottom:calc(100% + 6px); left:-8px; right:-8px;\n                                    background:var(--rz-base-background-color);\n                                    border:1px solid var(--rz-border-disabled-color);\n                                    border-radius:8px; padding:10px; z-index:1000;\n                                    max-height:260px; overflow-y:auto;\n                                    box-shadow:0 4px 16px rgba(0,0,0,0.12);");
                // History lists comments oldest first, the reverse of the inline choice above. The
                // newest comment therefore sits at the bottom of the popup.
                foreach (var comment in Project.CommentsChat.OrderBy(c => c.CreatedAt))
                {
                    builder.OpenElement(112, "div");
                    builder.AddAttribute(113, "style", "display:flex; gap:7px; margin-bottom:8px; align-items:flex-start;");
                    builder.OpenElement(114, "div");
                    builder.AddAttribute(115, "style",
                        "width:24px; height:24px; border-radius:50%; flex-shrink:0;\n                                                        background:" + GetAvatarBg(comment.UserName) +
                        "; color:" + GetAvatarFg(comment.UserName) +
                        ";\n                                                        display:flex; align-items:center; justify-content:center;\n                                                        font-size:9px; font-weight:500;");
                    builder.AddContent(116, GetInitials(comment.UserName));
                    builder.CloseElement();
                    builder.AddMarkupContent(117, "\n                                    ");
                    builder.OpenElement(118, "div");
                    builder.AddAttribute(119, "style", "flex:1; min-width:0;");
                    builder.OpenElement(120, "div");
                    builder.AddAttribute(121, "style", "font-size:11px; margin-bottom:1px;");
                    builder.OpenElement(122, "span");
                    builder.AddAttribute(123, "style", "font-weight:500; color:var(--rz-text-color);");
                    builder.AddContent(124, comment.UserName);
                    builder.CloseElement();
                    builder.AddMarkupContent(125, "\n                                            ");
                    builder.OpenElement(126, "span");
                    builder.AddAttribute(127, "style", "color:var(--rz-text-tertiary-color);");
                    builder.AddMarkupContent(128, " · ");
                    builder.AddContent(129, GetRelativeTime(comment.CreatedAt));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(130, "\n                                        ");
                    builder.OpenElement(131, "div");
                    builder.AddAttribute(132, "style", "font-size:12px; color:var(--rz-text-color); line-height:1.4;");
                    builder.AddContent(133, comment.Text);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(134, "\n                ");

            // FB count
            builder.OpenElement(135, "div");
            builder.AddAttribute(136, "onclick", editCallback);
            builder.OpenElement(137, "a");
            builder.AddAttribute(138, "style", "font-size:14px;");
            builder.OpenElement(139, "b");
            // FBCount is written in bold as it stands, with no label or formatting.
            builder.AddContent(140, Project.FBCount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Projects flagged IsBalander get a light-blue tag, with no field value shown.
            if (Project.IsBalander)
            {
                builder.OpenElement(141, "div");
                builder.AddAttribute(142, "onclick", editCallback);
                builder.AddMarkupContent(143, "<a style=\"font-size:14px;background-color:lightblue;\">Μπαλαντέρ</a>");
                builder.CloseElement();
            }

            if (Project.CompletedByUser)
            {
                builder.OpenElement(144, "div");
                builder.AddAttribute(145, "onclick", editCallback);
                builder.OpenElement(146, "a");
                builder.AddAttribute(147, "style", "font-size:14px; background-color:#4CAF50; color:white; border-radius:4px; padding:2px 6px;");
                builder.AddMarkupContent(148, "\n                            ✓ Ολοκληρώθηκε ");
                // Only the text before the first '@' of the completing user's name is shown. A
                // name without '@' is shown whole. A null name makes the null-conditional chain
                // yield null, so no text is rendered.
                builder.AddContent(149, Project.CompletedByUserName?.Split('@').FirstOrDefault() ?? Project.CompletedByUserName);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Converts a status colour given as "(r,g,b)" into a hex string. Splitting "(12,34,56)" on
        /// '(' ',' ')' gives ["", "12", "34", "56", ""], so the components sit at indexes 1 to 3;
        /// for that input colorString is "#0C2238". A value in any other shape throws from
        /// int.Parse or the index. This runs once, so a later change to Project does not refresh
        /// the colour. Opened by its route, the card first loads Project by ProjectId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // The null-coalescing assignment leaves a parent-supplied Project untouched and calls
            // the API only when none was passed.
            Project ??= await SyrizoApi.GetProjectById(ProjectId);

            if (!string.IsNullOrEmpty(Project.Status?.ColorString))
            {
                var colors = Project.Status.ColorString.Split(new[] { '(', ',', ')' });

                var color = Color.FromArgb(int.Parse(colors[1]), int.Parse(colors[2]), int.Parse(colors[3]));
                bgColor = color;
                colorString = $"#{color.R:X2}{color.G:X2}{color.B:X2}";

            }
        }
        /// <summary>
        /// For two or more words, takes the first letter of the first and last word: "Anna Maria
        /// Papa" gives "AP". For one word, takes its first two characters, or the whole name when
        /// shorter than two. Surrounding spaces are trimmed first. A null name throws.
        /// </summary>
        private string GetInitials(string userName)
        {
            userName = userName.Trim();
            // RemoveEmptyEntries drops the empty pieces produced by repeated spaces, so "Anna
            // Papa" still splits into two words and gives "AP".
            var parts = userName.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                if (userName.Length < 2)
                {
                    return userName.ToUpper();
                }
                else
                {
                    return userName.Substring(0, 2).ToUpper();
                }
            }
            // Initials are built from the first character of the first word and of the last word;
            // middle words are ignored.
            return $"{parts[0][0]}{parts[parts.Length - 1][0]}".ToUpper();
        }
        private string GetAvatarBg(string userName)
        {
            // 5 distinct colour pairs, cycled by hash of username
            var bgs = new[] { "#9FE1CB", "#B5D4F4", "#CECBF6", "#FAC775", "#F4C0D1" };
            // Modulo 5 on the absolute hash picks one of the five slots. GetAvatarFg repeats the
            // same calculation, so the two arrays must keep the same length and order for the
            // pairs to match. String hash codes in .NET are randomised per process, so a name's
            // pair can change after a restart.
            var idx = Math.Abs(userName.GetHashCode()) % bgs.Length;
            return bgs[idx];
        }

        private string GetAvatarFg(string userName)
        {
            var fgs = new[] { "#085041", "#0C447C", "#3C3489", "#633806", "#72243E" };
            var idx = Math.Abs(userName.GetHashCode()) % fgs.Length;
            return fgs[idx];
        }

        /// <summary>
        /// Buckets by elapsed time: under a minute, minutes, hours, then days up to 6; a week or
        /// older shows the date dd/MM/yy as stored, in Greek time. A CreatedAt in the future gives
        /// a negative difference and falls into the first bucket.
        /// </summary>
        private string GetRelativeTime(DateTime dt)
        {
            // The value is normalised to UTC through the helper before it is compared with UtcNow.
            // The fallback date string below formats the original value, not the converted one.
            var utc = dt.ToUtc();
            var diff = DateTime.UtcNow - utc;
            if (diff.TotalMinutes < 1) return "μόλις τώρα";
            // The casts truncate rather than round. For example, 90 minutes fails the hour test,
            // passes the day test and shows as 1 hour; 30 hours passes the seven-day test and
            // shows as 1 day.
            if (diff.TotalHours < 1) return $"πριν {(int)diff.TotalMinutes}λ";
            if (diff.TotalDays < 1) return $"πριν {(int)diff.TotalHours}ώ";
            if (diff.TotalDays < 7) return $"πριν {(int)diff.TotalDays}μ";
            return dt.ToString("dd/MM/yy");
        }

        /// <summary>
        /// Changed only by the mouse enter and leave callbacks of the comment block and read during
        /// rendering. It starts false, so no popup appears until the pointer enters.
        /// </summary>
        private bool _showCommentsPopup = false;
        /// <summary>
        /// Builds the inline style for one label chip. Only the background colour varies between
        /// labels; size, rounding, padding and margin are the same for every chip.
        /// </summary>
        private string getStyle(Label? label)
        {
            try
            {
                // A null label gets a black chip. Otherwise the label's Color value is inserted as
                // the CSS background unchanged, so it must already be a valid CSS colour for the
                // chip to show it.
                if (label == null) return "font-size:12px; background-color:black; color:white; border-radius:5px; padding:2px; margin:2px;";
                return $"font-size:12px; background-color:{label.Color}; color:white; border-radius:5px; padding:2px; margin:2px;";
            }
            catch
            {
                // Any exception while building the style, such as one thrown from reading Color,
                // falls back to a white chip with black text instead of failing the render.
                return "font-size:12px; background-color:white; color:black; border-radius:5px; padding:2px; margin:2px;";
            }
        }
        private void EditProject()
        {
            // The edit route carries both the project ID and the current user's role as path
            // segments. That requires Project to be loaded and a current user to be present when
            // the card is clicked.
            NavigationManager.NavigateTo($"/project/edit/{Project.ID}/{UserManager.CurrentUser.Role}");
        }
    }
}
