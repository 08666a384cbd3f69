using System.Drawing;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void StartOpensTheSettingsFormWhoseDisplayFollowsTheWorkMinutes()
    {
        ProgramDriver.Run(program =>
        {
            CEnhancedForm settings = program.Get<CEnhancedForm>("form1");
            Assert.Same(settings, program.mainForm);
            Assert.True(settings.Visible);
            Assert.Equal("Хранитель глаз", settings.Text);
            Assert.Same(settings, program.Get<CEnhancedButton>("button1").Parent);
            Assert.Equal(new Point(65, 220), program.Get<CEnhancedButton>("button2").Location);
            Assert.True(settings.ClientRectangle.Contains(program.Get<CEnhancedButton>("button2").Bounds));
            program.Get<CEnhancedNumUpDown>("num1").Value = 7;
            ProgramDriver.WaitUntil(() => program.Get<CEnhancedLabel>("label6").Text == "7");
            program.Get<CEnhancedButton>("button2").PerformClick();
        });
        Assert.Empty(Application.OpenForms);
    }
}
