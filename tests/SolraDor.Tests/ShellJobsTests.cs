/*
 * The shell's jobs, each started from the program's start and driven through its console as a
 * user would: start, log in, language, quit and the module menu.
 */
using Xunit;

namespace SolraDor.Tests
{
    /// <summary>
    /// Each test makes its own ProgramRun, so every start gets a fresh data folder that is deleted
    /// when the using block ends, and the assembly attribute keeps the tests running one at a time.
    /// </summary>
    public class ShellJobsTests
    {
        // The login form fills in the saved account over a second after it opens: the script waits for it first.
        internal const string LogIn = "wait 2\ntype LoginForm/PassInput admin123\nclick LoginForm/LoginBtn\nwait 1.5";

        [Fact]
        public void StartReachesTheLoginScreenWithTheDefaultAccount()
        {
            using var run = new ProgramRun();
            // The three-second wait lets the login form open and fill in the default account
            // before show prints the screen.
            string output = run.Run("wait 3", "show");

            Assert.Contains("[form] LoginForm opened", output);
            Assert.Matches("AcctInput +input \"admin\"", output);
            Assert.Matches("PassInput +input \"\"", output);
            Assert.Contains("V 1.0.0", output);
        }

        [Fact]
        public void LogInReachesTheModuleMenuAndRememberedPasswordIsShownAtTheNextStart()
        {
            using var run = new ProgramRun();
            // The remember toggle is set before LogIn so that this login saves the password.
            string output = run.Run("wait 3", "toggle LoginForm/RemTog on", LogIn, "show");

            Assert.Contains("[form] ModuleMenuForm opened", output);
            Assert.Contains("\"Logged in!\"", output);
            Assert.Matches("DesignBtn +button \"Design\"", output);

            // The second Run reuses the same object and so the same persistent folder, which is
            // how the password saved by the first start can appear here.
            string next = run.Run("wait 3", "show");
            Assert.Matches("PassInput +input \"admin123\"", next);
        }

        [Fact]
        public void WrongOrEmptyCredentialsShowTheMessageAndStayOnTheLoginScreen()
        {
            using var run = new ProgramRun();
            // Clicking MidBtn closes the failure dialog before the second try, and typing an empty
            // string clears the account field so that the empty-credentials message is shown.
            string output = run.Run("wait 3",
                "type LoginForm/PassInput wrong", "click LoginForm/LoginBtn", "wait 1",
                "click MsgDialogForm/MidBtn", "wait 0.5",
                "type LoginForm/AcctInput \"\"", "type LoginForm/PassInput admin123", "click LoginForm/LoginBtn", "wait 1",
                "show");

            Assert.Contains("\"Login failed, the user name or password is wrong!\"", output);
            Assert.Contains("\"Login failed, the user name or password is empty!\"", output);
            // Neither failed try may open the module menu, not even briefly.
            Assert.DoesNotContain("ModuleMenuForm", output);
            Assert.Matches("LoginBtn +button \"Log in\"", output);
        }

        [Fact]
        public void ChosenLanguageShowsTheScreensInItAfterRestart()
        {
            using var run = new ProgramRun();
            // After the restart, a wrong login and the command tree's add menu are used to check
            // that messages and command names appear in the chosen language.
            string output = run.Run("wait 3", "click LoginForm/LanBtn", "wait 1",
                "toggle LanguageForm/TogPrefab#2 on", "click LanguageForm/RestartBtn", "wait 3", "show",
                "type LoginForm/PassInput wrong", "click LoginForm/LoginBtn", "wait 1", "click MsgDialogForm/MidBtn",
                DesignCaseJobsTests.ToDesign, DesignCaseJobsTests.NewCase("show1"),
                "click DroneTreeForm/DroneHomePrefab/ExpandBtn", "click DroneTreeForm/DronePrefab/LabelTxt", "wait 1",
                "rclick CmdTreeForm/LabelTxt#4", "wait 0.5", "show");

            Assert.Contains("Shutdown Game Framework (Restart)", output);
            Assert.Matches("LoginBtn +button \"登录\"", output);
            // Messages, command rows and the add menu in the chosen language.
            Assert.Contains("\"登录失败，用户名或密码错误！\"", output);
            // Only the text after the last echoed show command is kept, so the command rows and
            // menu entries must come from that final screen.
            string menu = output.Substring(output.LastIndexOf("> show"));
            Assert.Matches("LabelTxt#2 +text \"校准 \\(", menu);
            foreach (string kind in new[] { "三维移动", "环绕", "贝塞尔曲线", "灯光颜色", "RGB渐变" }) Assert.Contains($"\"{kind}\"", menu);
        }

        [Fact]
        public void ExitButtonEndsTheProgram()
        {
            using var run = new ProgramRun();
            // The sixty-second wait outlasts the fifty-second limit checked below, so the program
            // has to quit on its own before the script reaches show.
            string output = run.Run("wait 3", "click LoginForm/ExitLoginBtn", "wait 60", "show");

            Assert.Contains("Shutdown Game Framework (Quit)", output);
            // Had the program kept reading its script, it would have echoed the show command.
            Assert.DoesNotContain("> show", output);
            Assert.Equal(0, run.ExitCode);
            // Elapsed covers the whole run, startup included.
            Assert.True(run.Elapsed.TotalSeconds < 50);
        }

        [Theory]
        [InlineData("DesignBtn", "NewCaseForm")]
        [InlineData("PreviewBtn", "ExeCasesForm")]
        [InlineData("ControlBtn", "ExeCasesForm")]
        public void ModuleMenuOpensTheModulesFirstScreen(string button, string form)
        {
            using var run = new ProgramRun();
            // The four-second wait gives the module's first screen time to open.
            string output = run.Run("wait 3", LogIn, "click ModuleMenuForm/" + button, "wait 4", "show");

            Assert.Contains("[form] ModuleMenuForm closed", output);
            Assert.Contains("[form] " + form + " opened", output);
        }

        [Fact]
        public void ModuleMenuBackReturnsToTheLoginScreen()
        {
            using var run = new ProgramRun();
            string output = run.Run("wait 3", LogIn, "click ModuleMenuForm/BackBtn", "wait 1", "show");

            // Checking only from the echoed BackBtn click on means the login form that opened at
            // startup doesn't count.
            string afterBack = output.Substring(output.IndexOf("> click ModuleMenuForm/BackBtn"));
            Assert.Contains("[form] ModuleMenuForm closed", afterBack);
            Assert.Contains("[form] LoginForm opened", afterBack);
            Assert.Matches("LoginBtn +button \"Log in\"", afterBack);
        }
    }
}
