/*
 * Holds one fixed constant for each documentation page, pairing a path string with a display
 * title. Each constant is a DocPathInfo built from two arguments: a path under "server/" whose
 * folder and file names keep their numeric prefixes, then a title with no prefix. The same
 * path/title pairs appear as leaf nodes in DocumentationStructure.GetDocTree. Nothing in the shown
 * code ties the two lists together, so a page added, renamed or retitled here has to be changed
 * there as well to keep them matching.
 */
namespace SollaRix.Server.WebUi.Documentations
{
    #pragma warning disable 8618
    
    using SollaRix.Server.WebUi.Documentations.Models;
    
    /// <summary>
    /// Field names are built from the folder and file parts of the path with the numeric prefixes
    /// dropped and spaces or hyphens turned into underscores. The order of the fields does not
    /// follow the order of the tree.
    /// </summary>
    public static class DocumentationPaths
    {
        /// <summary>
        /// The first argument is the page path and the second is its title. The path "server/05
        /// Getting Started/10 Short Introduction.md" and the title "Introduction to SollaRix" match
        /// the Path and Title of the first leaf in the tree.
        /// </summary>
        public static readonly DocPathInfo server_Getting_Started_Short_Introduction =
            new DocPathInfo("server/05 Getting Started/10 Short Introduction.md", "Introduction to SollaRix");

        public static readonly DocPathInfo server_Getting_Started_Components_Overview =
            new DocPathInfo("server/05 Getting Started/12 Components Overview.md", "Components Overview");

        public static readonly DocPathInfo server_Getting_Started_Decide_how_to_Integrate =
            new DocPathInfo("server/05 Getting Started/20 Decide how to Integrate.md", "Integration Options");

        public static readonly DocPathInfo server_Getting_Started_Responsibilities =
            new DocPathInfo("server/05 Getting Started/30 Responsibilities.md", "Responsibilities");

        /// <summary>
        /// The title does not come from the file name: "40 First Steps.md" is shown as "Basic
        /// Setup". A title can therefore change without touching the path, but the tree's Title
        /// must change along with it.
        /// </summary>
        public static readonly DocPathInfo server_Getting_Started_First_Steps =
            new DocPathInfo("server/05 Getting Started/40 First Steps.md", "Basic Setup");

        public static readonly DocPathInfo server_Requirements_Server_Requirements =
            new DocPathInfo("server/20 Requirements/21 Server Requirements.md", "Server Requirements");

        public static readonly DocPathInfo server_Requirements_Client_Requirements =
            new DocPathInfo("server/20 Requirements/22 Client Requirements.md", "Client Requirements");

        /// <summary>
        /// The hyphen in "PAT-Tester" becomes an underscore in the field name, while the path keeps
        /// the hyphen. Path strings must stay character-for-character equal to the tree's Path
        /// values.
        /// </summary>
        public static readonly DocPathInfo server_Requirements_PAT_Tester_Requirements =
            new DocPathInfo("server/20 Requirements/23 PAT-Tester Requirements.md", "PAT-Tester Requirements");

        public static readonly DocPathInfo server_Experiments_Create_a_basic_Experiment =
            new DocPathInfo("server/30 Experiments/10 Create a basic Experiment.md", "Create Your First Experiment");

        /// <summary>
        /// Prefixes in this folder have three digits with leading zeros, such as "010", where
        /// earlier folders use two. The zeros are part of the path and must be copied exactly.
        /// </summary>
        public static readonly DocPathInfo server_Test_Scripts_Introduction =
            new DocPathInfo("server/40 Test Scripts/010 Introduction.md", "Introduction");

        public static readonly DocPathInfo server_Test_Scripts_A_Simple_Example =
            new DocPathInfo("server/40 Test Scripts/100 A Simple Example.md", "A Simple Example");

        /// <summary>
        /// The single quotes in "Step Type 'Rest'" equal the tree's escaped "Step Type \'Rest\'",
        /// because \' in a C# string literal is a plain quote.
        /// </summary>
        public static readonly DocPathInfo server_Test_Scripts_Step_Type_Rest =
            new DocPathInfo("server/40 Test Scripts/200 Step Type Rest.md", "Step Type 'Rest'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Type_CV =
            new DocPathInfo("server/40 Test Scripts/210 Step Type CV.md", "Step Type 'CV'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Type_CC =
            new DocPathInfo("server/40 Test Scripts/220 Step Type CC.md", "Step Type 'CC'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Type_VS =
            new DocPathInfo("server/40 Test Scripts/230 Step Type VS.md", "Step Type 'VS'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Type_PEIS =
            new DocPathInfo("server/40 Test Scripts/240 Step Type PEIS.md", "Step Type 'PEIS'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Type_GEIS =
            new DocPathInfo("server/40 Test Scripts/250 Step Type GEIS.md", "Step Type 'GEIS'");

        public static readonly DocPathInfo server_Test_Scripts_Step_Connection_Matrix =
            new DocPathInfo("server/40 Test Scripts/300 Step Connection Matrix.md", "Connection Matrix");

        public static readonly DocPathInfo server_Test_Scripts_Step_Current_Range =
            new DocPathInfo("server/40 Test Scripts/305 Step Current Range.md", "Current Range");

        public static readonly DocPathInfo server_Test_Scripts_Step_Bandwidth =
            new DocPathInfo("server/40 Test Scripts/306 Step Bandwidth.md", "Bandwidth Parameter");

        public static readonly DocPathInfo server_Test_Scripts_Step_Recording_Parameters =
            new DocPathInfo("server/40 Test Scripts/310 Step Recording Parameters.md", "Recording Parameters");

        public static readonly DocPathInfo server_Test_Scripts_Step_Limits =
            new DocPathInfo("server/40 Test Scripts/320 Step Limits.md", "Step Limits");

        public static readonly DocPathInfo server_Test_Scripts_Step_Loops =
            new DocPathInfo("server/40 Test Scripts/330 Step Loops.md", "Step Loops");

        public static readonly DocPathInfo server_Test_Scripts_Step_Cycles =
            new DocPathInfo("server/40 Test Scripts/340 Step Cycles.md", "Cycles");

        public static readonly DocPathInfo server_Test_Scripts_Safety_Limit =
            new DocPathInfo("server/40 Test Scripts/350 Safety Limit.md", "Safety Limits");

        /// <summary>
        /// This is another title that does not follow its file name: "Changing scripts at runtime"
        /// is shown as "Edit-on-the-Fly".
        /// </summary>
        public static readonly DocPathInfo server_Test_Scripts_Changing_scripts_at_runtime =
            new DocPathInfo("server/40 Test Scripts/360 Changing scripts at runtime.md", "Edit-on-the-Fly");

        public static readonly DocPathInfo server_Test_Scripts_Specific_Current_and_C_Rate =
            new DocPathInfo("server/40 Test Scripts/370 Specific Current and C-Rate.md", "Specific Current and C-Rate");

        public static readonly DocPathInfo server_Test_Scripts_Charge_and_Energy =
            new DocPathInfo("server/40 Test Scripts/380 Charge and Energy.md", "Charge and Energy");

        public static readonly DocPathInfo server_Test_Scripts_Differential_Capacity =
            new DocPathInfo("server/40 Test Scripts/390 Differential Capacity.md", "Differential Capacity");

        public static readonly DocPathInfo server_Test_Scripts_Output_Data_Tables =
            new DocPathInfo("server/40 Test Scripts/400 Output Data Tables.md", "Output Data Tables");

        public static readonly DocPathInfo server_Test_Scripts_User_Defined_Data_Tables =
            new DocPathInfo("server/40 Test Scripts/405 User Defined Data Tables.md", "User Defined Output Data");

        public static readonly DocPathInfo server_Test_Scripts_Additional_Log_Data =
            new DocPathInfo("server/40 Test Scripts/410 Additional Log Data.md", "Additional Log Data");

        public static readonly DocPathInfo server_Test_Scripts_Common_Mistakes =
            new DocPathInfo("server/40 Test Scripts/420 Common Mistakes.md", "Common Mistakes");

        public static readonly DocPathInfo server_Test_Scripts_Debugging =
            new DocPathInfo("server/40 Test Scripts/430 Debugging.md", "Debugging");

        public static readonly DocPathInfo server_Test_Scripts_Included_Scripts =
            new DocPathInfo("server/40 Test Scripts/500 Included Scripts.md", "Included Scripts");

        public static readonly DocPathInfo server_Test_Scripts_Passing_Variables_to_the_following_Script =
            new DocPathInfo("server/40 Test Scripts/850 Passing Variables to the following Script.md", "Passing Variables to the following Script");

        public static readonly DocPathInfo server_Test_Scripts_Using_Composition_Weights_in_Lua_Scripts =
            new DocPathInfo("server/40 Test Scripts/940 Using Composition Weights in Lua Scripts.md", "Using Composition Weights in Lua Scripts");

        /// <summary>
        /// The path says "In and Output", while the title uses "In-/Output", so the name follows
        /// the path and not the title.
        /// </summary>
        public static readonly DocPathInfo server_Data_Views_Using_Script_In_and_Output_Variables_in_Chart_Lua_Functions =
            new DocPathInfo("server/50 Data Views/100 Using Script In and Output Variables in Chart Lua Functions.md", "Using Script In-/Output Variables in Chart Lua Functions");

        public static readonly DocPathInfo server_Temperature_Control_Control_Temperature_from_UI =
            new DocPathInfo("server/70 Temperature Control/010 Control Temperature from UI.md", "Control Temperature from UI");

        public static readonly DocPathInfo server_Temperature_Control_Control_Temperature_from_Lua =
            new DocPathInfo("server/70 Temperature Control/020 Control Temperature from Lua.md", "Control Temperature from Lua");

        /// <summary>
        /// The file name says "Final Temperature" but the title says "Rest Temperature". The tree
        /// repeats this same pairing.
        /// </summary>
        public static readonly DocPathInfo server_Temperature_Control_Set_Final_Temperature_after_Scripts =
            new DocPathInfo("server/70 Temperature Control/100 Set Final Temperature after Scripts.md", "Set Rest Temperature after Scripts");

        public static readonly DocPathInfo server_Temperature_Control_Write_Temperature_Controller_Integrations =
            new DocPathInfo("server/70 Temperature Control/300 Write Temperature Controller Integrations.md", "Write Temperature Controller Integrations");

        /// <summary>
        /// The PAT-Tester pages come last here, although their "25" folder sits between
        /// Requirements and Experiments in the tree. Their paths are one folder deeper, under "25
        /// PAT-Tester/10 Connection", and the field name drops both prefixes.
        /// </summary>
        public static readonly DocPathInfo server_PAT_Tester_Connection_Connect_PAT_Tester =
            new DocPathInfo("server/25 PAT-Tester/10 Connection/10 Connect PAT-Tester.md", "How to Connect Your PAT-Tester");

        public static readonly DocPathInfo server_PAT_Tester_Connection_Direct_Connection =
            new DocPathInfo("server/25 PAT-Tester/10 Connection/20 Direct Connection.md", "Direct Connection (Static IP)");

        public static readonly DocPathInfo server_PAT_Tester_Connection_Existing_Network =
            new DocPathInfo("server/25 PAT-Tester/10 Connection/30 Existing Network.md", "Existing Network (DHCP)");

        public static readonly DocPathInfo server_PAT_Tester_Connection_Change_PAT_Tester_Network_Configuration =
            new DocPathInfo("server/25 PAT-Tester/10 Connection/70 Change PAT-Tester Network Configuration.md", "Change Network Settings");

        public static readonly DocPathInfo server_PAT_Tester_Connection_Troubleshooting =
            new DocPathInfo("server/25 PAT-Tester/10 Connection/80 Troubleshooting.md", "Troubleshooting");
    }
}
