using System;
using System.Drawing;
using System.IO;
using AndoridSyncGuide;
using AndoridSyncGuide.Calendar;
using Xunit;

namespace AndoridSyncGuideTests
{
    public class CommonTests
    {
        [Fact]
        public void ThumbnailOfAWideImageHasTheAskedSize()
        {
            using (Bitmap wide = new Bitmap(200, 80))
            using (Image thumbnail = Common.GetThumbnail(wide, new Size(100, 50)))
            {
                Assert.Equal(new Size(100, 50), thumbnail.Size);
            }
        }

        [Fact]
        public void RepeatRuleSerializes()
        {
            string file = Path.GetTempFileName();
            RepeatRlue rule = new RepeatRlue();
            Days days = rule.ByDays;
            days.Monday = true;
            rule.ByDays = days;
            Assert.True(Common.Serialize(file, rule));
            Assert.True(Common.Deserialize<RepeatRlue>(file).ByDays.Monday);
            File.Delete(file);
        }
    }
}
