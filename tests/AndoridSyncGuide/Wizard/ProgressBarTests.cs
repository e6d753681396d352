using AndoridSyncGuide;
using Xunit;

public class ProgressBarTests
{
    // The download step hands the bar a length of -1 when the server sends no Content-Length, and
    // received counts past it: the bar clamps, for a throw would break the download callback.
    [Fact]
    public void OutOfRangeValuesAreClamped()
    {
        using (ProgressBar bar = new ProgressBar())
        {
            bar.MaxValue = -1;
            bar.Value = 5000;
            Assert.Equal(0, bar.Value);
            bar.MaxValue = 10;
            bar.Value = 20;
            Assert.Equal(10, bar.Value);
            bar.Value = -3;
            Assert.Equal(0, bar.Value);
        }
    }
}
