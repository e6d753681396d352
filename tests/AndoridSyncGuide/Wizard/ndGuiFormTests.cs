using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AndoridSyncGuide;
using Xunit;

public class ndGuiFormTests
{
    private class CountingForm : ndGuiForm
    {
        public int Paints;

        protected override void OnPaint(PaintEventArgs e)
        {
            Paints++;
            base.OnPaint(e);
        }
    }

    private static void Pump()
    {
        for (int i = 0; i < 50; i++)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    // The stretched background is laid out against the client size, so a smaller form paints again.
    [Fact]
    public void ShrinkingTheFormRedrawsIt()
    {
        using (CountingForm form = new CountingForm { FormBorderStyle = FormBorderStyle.None, Size = new Size(300, 300) })
        {
            form.Show();
            Pump();
            form.Paints = 0;
            form.Size = new Size(200, 200);
            Pump();
            Assert.True(form.Paints > 0);
        }
    }
}
