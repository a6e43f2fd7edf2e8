/*
 * Builds the navigation tree for the documentation pages as nested DocTreeNode objects. Directory
 * nodes carry IsDirectory true and a Children list, and leaf nodes carry IsDirectory false and the
 * full path of one page. Each Path holds the whole string from "server" down, not a segment
 * relative to its parent, and leaf Path/Title pairs repeat those in DocumentationPaths. Children
 * are listed in ascending order of the numeric prefixes in their paths, while titles drop those
 * prefixes.
 */
namespace SollaRix.Server.WebUi.Documentations
{
    using System.Collections.Generic;
    using SollaRix.Server.WebUi.Documentations.Models;
    
    /// <summary>
    /// A new page has to be added both as a node here and as a field in DocumentationPaths, using
    /// the same path and title strings.
    /// </summary>
    public static class DocumentationStructure
    {
        /// <summary>
        /// The method is expression-bodied with a new initializer, so each call builds a separate
        /// tree. A caller that edits the returned nodes does not change what later calls return.
        /// The root's Path "documentation" is not a prefix of any child path: the children start
        /// again at "server".
        /// </summary>
        public static DocTreeNode GetDocTree() => new DocTreeNode
        {
            Title = "documentation",
            IsDirectory = true,
            Path = "documentation",
            Children = new List<DocTreeNode>
            {
new DocTreeNode
{
    // This is the only child of the root, and every path below it begins with "server". Its own
    // Path holds no numeric prefix.
    Title = "server",
    IsDirectory = true,
    Path = "server",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // The directory Title "Getting Started" is the folder name "05 Getting Started" without its
    // prefix. The directory Path equals the folder part shared by all of its children's paths.
    Title = "Getting Started",
    IsDirectory = true,
    Path = "server/05 Getting Started",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // Leaf nodes set no Children; IsDirectory false marks them as pages. The Path here is the full
    // path, matching DocumentationPaths.server_Getting_Started_Short_Introduction.
    Title = "Introduction to SollaRix",
    IsDirectory = false,
    Path = "server/05 Getting Started/10 Short Introduction.md"
},
new DocTreeNode
{
    Title = "Components Overview",
    IsDirectory = false,
    Path = "server/05 Getting Started/12 Components Overview.md"
},
new DocTreeNode
{
    Title = "Integration Options",
    IsDirectory = false,
    Path = "server/05 Getting Started/20 Decide how to Integrate.md"
},
new DocTreeNode
{
    Title = "Responsibilities",
    IsDirectory = false,
    Path = "server/05 Getting Started/30 Responsibilities.md"
},
new DocTreeNode
{
    Title = "Basic Setup",
    IsDirectory = false,
    Path = "server/05 Getting Started/40 First Steps.md"
},
    }
},
new DocTreeNode
{
    Title = "Requirements",
    IsDirectory = true,
    Path = "server/20 Requirements",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // Prefixes 21, 22 and 23 keep these three pages in the listed order.
    Title = "Server Requirements",
    IsDirectory = false,
    Path = "server/20 Requirements/21 Server Requirements.md"
},
new DocTreeNode
{
    Title = "Client Requirements",
    IsDirectory = false,
    Path = "server/20 Requirements/22 Client Requirements.md"
},
new DocTreeNode
{
    Title = "PAT-Tester Requirements",
    IsDirectory = false,
    Path = "server/20 Requirements/23 PAT-Tester Requirements.md"
},
    }
},
new DocTreeNode
{
    Title = "PAT-Tester",
    IsDirectory = true,
    Path = "server/25 PAT-Tester",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // This directory nests inside "25 PAT-Tester", so its Path repeats the parent folder:
    // "server/25 PAT-Tester/10 Connection". The tree goes down to this depth only here.
    Title = "Connection",
    IsDirectory = true,
    Path = "server/25 PAT-Tester/10 Connection",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // Leaves under the nested folder carry all three folder levels in their Path.
    Title = "How to Connect Your PAT-Tester",
    IsDirectory = false,
    Path = "server/25 PAT-Tester/10 Connection/10 Connect PAT-Tester.md"
},
new DocTreeNode
{
    Title = "Direct Connection (Static IP)",
    IsDirectory = false,
    Path = "server/25 PAT-Tester/10 Connection/20 Direct Connection.md"
},
new DocTreeNode
{
    Title = "Existing Network (DHCP)",
    IsDirectory = false,
    Path = "server/25 PAT-Tester/10 Connection/30 Existing Network.md"
},
new DocTreeNode
{
    Title = "Change Network Settings",
    IsDirectory = false,
    Path = "server/25 PAT-Tester/10 Connection/70 Change PAT-Tester Network Configuration.md"
},
new DocTreeNode
{
    Title = "Troubleshooting",
    IsDirectory = false,
    Path = "server/25 PAT-Tester/10 Connection/80 Troubleshooting.md"
},
    }
},
    }
},
new DocTreeNode
{
    Title = "Experiments",
    IsDirectory = true,
    Path = "server/30 Experiments",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // This directory holds a single page, but it still uses a Children list like the others.
    Title = "Create Your First Experiment",
    IsDirectory = false,
    Path = "server/30 Experiments/10 Create a basic Experiment.md"
},
    }
},
new DocTreeNode
{
    Title = "Test Scripts",
    IsDirectory = true,
    Path = "server/40 Test Scripts",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // Prefixes here run from 010 to 940 and are listed in that ascending order. The escaped quotes
    // in the step-type titles below yield the same strings as in DocumentationPaths.
    Title = "Introduction",
    IsDirectory = false,
    Path = "server/40 Test Scripts/010 Introduction.md"
},
new DocTreeNode
{
    Title = "A Simple Example",
    IsDirectory = false,
    Path = "server/40 Test Scripts/100 A Simple Example.md"
},
new DocTreeNode
{
    Title = "Step Type \'Rest\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/200 Step Type Rest.md"
},
new DocTreeNode
{
    Title = "Step Type \'CV\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/210 Step Type CV.md"
},
new DocTreeNode
{
    Title = "Step Type \'CC\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/220 Step Type CC.md"
},
new DocTreeNode
{
    Title = "Step Type \'VS\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/230 Step Type VS.md"
},
new DocTreeNode
{
    Title = "Step Type \'PEIS\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/240 Step Type PEIS.md"
},
new DocTreeNode
{
    Title = "Step Type \'GEIS\'",
    IsDirectory = false,
    Path = "server/40 Test Scripts/250 Step Type GEIS.md"
},
new DocTreeNode
{
    Title = "Connection Matrix",
    IsDirectory = false,
    Path = "server/40 Test Scripts/300 Step Connection Matrix.md"
},
new DocTreeNode
{
    Title = "Current Range",
    IsDirectory = false,
    Path = "server/40 Test Scripts/305 Step Current Range.md"
},
new DocTreeNode
{
    Title = "Bandwidth Parameter",
    IsDirectory = false,
    Path = "server/40 Test Scripts/306 Step Bandwidth.md"
},
new DocTreeNode
{
    Title = "Recording Parameters",
    IsDirectory = false,
    Path = "server/40 Test Scripts/310 Step Recording Parameters.md"
},
new DocTreeNode
{
    Title = "Step Limits",
    IsDirectory = false,
    Path = "server/40 Test Scripts/320 Step Limits.md"
},
new DocTreeNode
{
    Title = "Step Loops",
    IsDirectory = false,
    Path = "server/40 Test Scripts/330 Step Loops.md"
},
new DocTreeNode
{
    Title = "Cycles",
    IsDirectory = false,
    Path = "server/40 Test Scripts/340 Step Cycles.md"
},
new DocTreeNode
{
    Title = "Safety Limits",
    IsDirectory = false,
    Path = "server/40 Test Scripts/350 Safety Limit.md"
},
new DocTreeNode
{
    Title = "Edit-on-the-Fly",
    IsDirectory = false,
    Path = "server/40 Test Scripts/360 Changing scripts at runtime.md"
},
new DocTreeNode
{
    Title = "Specific Current and C-Rate",
    IsDirectory = false,
    Path = "server/40 Test Scripts/370 Specific Current and C-Rate.md"
},
new DocTreeNode
{
    Title = "Charge and Energy",
    IsDirectory = false,
    Path = "server/40 Test Scripts/380 Charge and Energy.md"
},
new DocTreeNode
{
    Title = "Differential Capacity",
    IsDirectory = false,
    Path = "server/40 Test Scripts/390 Differential Capacity.md"
},
new DocTreeNode
{
    Title = "Output Data Tables",
    IsDirectory = false,
    Path = "server/40 Test Scripts/400 Output Data Tables.md"
},
new DocTreeNode
{
    Title = "User Defined Output Data",
    IsDirectory = false,
    Path = "server/40 Test Scripts/405 User Defined Data Tables.md"
},
new DocTreeNode
{
    Title = "Additional Log Data",
    IsDirectory = false,
    Path = "server/40 Test Scripts/410 Additional Log Data.md"
},
new DocTreeNode
{
    Title = "Common Mistakes",
    IsDirectory = false,
    Path = "server/40 Test Scripts/420 Common Mistakes.md"
},
new DocTreeNode
{
    Title = "Debugging",
    IsDirectory = false,
    Path = "server/40 Test Scripts/430 Debugging.md"
},
new DocTreeNode
{
    Title = "Included Scripts",
    IsDirectory = false,
    Path = "server/40 Test Scripts/500 Included Scripts.md"
},
new DocTreeNode
{
    Title = "Passing Variables to the following Script",
    IsDirectory = false,
    Path = "server/40 Test Scripts/850 Passing Variables to the following Script.md"
},
new DocTreeNode
{
    Title = "Using Composition Weights in Lua Scripts",
    IsDirectory = false,
    Path = "server/40 Test Scripts/940 Using Composition Weights in Lua Scripts.md"
},
    }
},
new DocTreeNode
{
    Title = "Data Views",
    IsDirectory = true,
    Path = "server/50 Data Views",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // The title "In-/Output" differs from the path's "In and Output". Only the Path has to match
    // the page's location.
    Title = "Using Script In-/Output Variables in Chart Lua Functions",
    IsDirectory = false,
    Path = "server/50 Data Views/100 Using Script In and Output Variables in Chart Lua Functions.md"
},
    }
},
new DocTreeNode
{
    Title = "Temperature Control",
    IsDirectory = true,
    Path = "server/70 Temperature Control",
    Children = new List<DocTreeNode>
    {
new DocTreeNode
{
    // These four leaves close the tree, in order from prefix 010 to 300. The "Set Rest Temperature
    // after Scripts" title pairs with the "Set Final Temperature" file, as it does in
    // DocumentationPaths.
    Title = "Control Temperature from UI",
    IsDirectory = false,
    Path = "server/70 Temperature Control/010 Control Temperature from UI.md"
},
new DocTreeNode
{
    Title = "Control Temperature from Lua",
    IsDirectory = false,
    Path = "server/70 Temperature Control/020 Control Temperature from Lua.md"
},
new DocTreeNode
{
    Title = "Set Rest Temperature after Scripts",
    IsDirectory = false,
    Path = "server/70 Temperature Control/100 Set Final Temperature after Scripts.md"
},
new DocTreeNode
{
    Title = "Write Temperature Controller Integrations",
    IsDirectory = false,
    Path = "server/70 Temperature Control/300 Write Temperature Controller Integrations.md"
},
    }
},
    }
},
            }
        };
    }
}
