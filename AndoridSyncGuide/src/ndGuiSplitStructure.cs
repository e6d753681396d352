/*
 * Holds four pixel margins, two widths and two heights, that set how a background image is cut.
 * They convert to and from comma-separated text. Parsing that fails for any reason sets all four
 * to zero. GetString writes the same order that the string constructor reads.
 */
using System;
using System.ComponentModel;

namespace AndoridSyncGuide
{
    public struct ndGuiSplitStructure
    {
        private int m_intWidth1;        //上、下宽度
        private int m_intHeight1;       //左、右高度
        private int m_intWidth2;        //上、下宽度
        private int m_intHeight2;       //左、右高度

        //构造函数
        public ndGuiSplitStructure(int Width1,int Height1,int Width2,int Height2)
        {
            m_intWidth1 = Width1;
            m_intHeight1 = Height1;
            m_intWidth2 = Width2;
            m_intHeight2 = Height2;
        }
        public ndGuiSplitStructure(string PointString)
        {
            // For example, "8,24,8,16" gives Width1 8, Height1 24, Width2 8 and Height2 16. Null,
            // fewer than four parts or a non-number throws, and the catch zeroes every margin.
            // Parts after the fourth are ignored.
            try
            {
                string[] intPoints;
                intPoints = PointString.Split(',');
                m_intWidth1 = int.Parse(intPoints[0]);
                m_intHeight1 = int.Parse(intPoints[1]);
                m_intWidth2 = int.Parse(intPoints[2]);
                m_intHeight2 = int.Parse(intPoints[3]);
            }
            catch
            {
                m_intWidth1 = 0;
                m_intHeight1 = 0;
                m_intWidth2 = 0;
                m_intHeight2 = 0;
            }
        }
        //获取坐标串
        [Browsable(false)]
        public string GetString
        {
            get
            {
                // Produces text that the string constructor parses back to the same values.
                return m_intWidth1.ToString() + "," + m_intHeight1.ToString() + "," + m_intWidth2.ToString()+","+ m_intHeight2.ToString();
            }
        }
        public int Width1
        {
            get { return m_intWidth1; }
            set { m_intWidth1 = value; }
        }
        public int Height1
        {
            get { return m_intHeight1; }
            set { m_intHeight1 = value; }
        }
        public int Width2
        {
            get { return m_intWidth2; }
            set { m_intWidth2 = value; }
        }
        public int Height2
        {
            get { return m_intHeight2; }
            set { m_intHeight2 = value; }
        }
        //强制类型信息
        public override string ToString()
        {
            // This text uses no commas, so the string constructor cannot read it back.
            return "Width1="+this.Width1.ToString()+"Height1="+this.Height1.ToString()+"Width2="+this.Width2.ToString()+"Height2="+this.Height2.ToString();
        }
    }
}
