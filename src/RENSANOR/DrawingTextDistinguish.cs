/*
 * Picks out the text most likely to be a drawing's name inside a rectangular frame, from a list of
 * text items and rules read from an XML file when the object is built. GetDrawingNameInFrame keeps
 * the texts whose insertion point lies in the frame and whose length passes the limits, and stamps
 * each with its distance to the nearest frame edge. It then fuzzy-matches the configured keywords
 * against those texts and orders each keyword's short matches by that edge distance. For each
 * match it looks for nearby texts inside an angular window measured from the match's own
 * direction, ranks them, and returns the best one's text. CenterDisToFrame is written onto the
 * shared TextInfo objects during a search and read back by the sort that follows.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Teigha.TD;
using YC.LIB;
using YCCodeBase;
using YCCodeBase.StringUtility;
using YCCodeBase.StringUtility.FuzzySearchSuite;
using YCLIB;
using YCRGeometry;
using YCRevitCode;

// ReSharper disable ShadowingVariable



#endregion

namespace RENSANOR
{
    /// <summary>
    /// 针对发改图部分进行文字语义分割这种场景，获取页面内最有可能为页面名称的字段的类
    /// </summary>
    class DrawingTextDistinguish
    {
        // 文字内容集合
        private List<TextInfo> m_lstTextInfo = new List<TextInfo>();

        /// <summary>
        /// Fuzzy-search queries, one per ItemKeyWord element; if the list is empty, every search
        /// returns false.
        /// </summary>
        private List<string> m_lstItemKeyWord = new List<string>();      
        
        /// <summary>
        /// Texts that fuzzy-match any of these words are dropped from the neighbour candidates, but
        /// they can still be keyword matches.
        /// </summary>
        private List<string> m_lstIgnoreWord = new List<string>();       

        /// <summary>
        /// Values of zero or below turn this limit off. Any positive value is an inclusive bound on
        /// ItemName.Length.
        /// </summary>
        private int m_nTextMinLen = -1;       
        
        /// <summary>
        /// Values of zero or below turn this limit off. Any positive value is an inclusive upper
        /// bound on ItemName.Length.
        /// </summary>
        private int m_nTextMaxLen = -1;

        /// <summary>
        /// Multiplied by the larger of a matched text's height and width to give the largest centre
        /// distance a neighbour may have. For example, height 3.5 and width 40 with a factor of 10
        /// allow up to 400.
        /// </summary>
        private double m_dItemAreaTimes = 10;

        /// <summary>
        /// Start of the accepted neighbour window, in degrees, measured clockwise from the matched
        /// text's direction.
        /// </summary>
        private double m_dStartAngle = -15;

        /// <summary>
        /// End of that window in degrees. With the defaults, the accepted range wraps from 345°
        /// through 0° to 105°.
        /// </summary>
        private double m_dEndAngle = 105;
        

        #region public函数

        /// <summary>
        /// 传进文字集合
        /// </summary>
        /// <param name="lstTextInfo"></param>
        public DrawingTextDistinguish(List<TextInfo> lstTextInfo)
        {
            // The caller's list is kept, not copied, so each search writes CenterDisToFrame into
            // the caller's objects.
            m_lstTextInfo = lstTextInfo;

            // 获取文字识别相关参数
            initDataByXML();
        }

        /// <summary>
        /// Returns true with the chosen name. Returns false with an empty name when there is no
        /// text or keyword, nothing lies in the frame, no keyword matches, no candidate has a
        /// suitable neighbour, or any exception is thrown.
        /// </summary>
        public bool GetDrawingNameInFrame(out string strName, XYZ ptRectMin, XYZ ptRectMax)
        {
            strName = string.Empty;

            try
            {
                // 判断集合
                if (m_lstTextInfo.IsEmpty() || m_lstItemKeyWord.IsEmpty())
                {
                    return false;
                }

                // 1.获取需要操作的文字内容
                // 根据点位判断是否在外框内，并进行校验
                var lstSearchItem = PreTextToSearch(ptRectMin, ptRectMax);

                if (lstSearchItem.IsEmpty())
                {
                    return false;
                }

                // 2.获取和名称文字相近的文字集合
                // key  为关键的 名称文字
                var dicSearchItemByKeyWord = GetItemByKeyWord(lstSearchItem);

                if (dicSearchItemByKeyWord.IsEmpty())
                {
                    return false;
                }

                // 3.按计算筛选文字进行确定
                foreach (var kvp in dicSearchItemByKeyWord)
                {
                    bool bGetRes = false;

                    // value  为搜索识别出来的文字
                    foreach (var item in kvp.Value)
                    {
                        // 3.1 判断是否为文字类型，不是的话跳出
                        var itemTemp = item as TextInfo;
                        if (itemTemp == null) continue;
                        
                        // 3.2 判断文字内容，不是保留的文字内容跳出
                        bGetRes = GetContentForItem(out strName, itemTemp, lstSearchItem);
                        if (bGetRes)
                        {
                            return true;
                        }
                    }
                }

            }
            catch (Exception)
            {
                return false;                
            }

            return false;
        }

        #endregion


        #region private函数

        /// <summary>
        /// 获取符合检索条件的文字集合，计算文字到框中心的距离,筛选文字长度
        /// </summary>
        /// <returns></returns>
        private List<ISearchItem> PreTextToSearch(XYZ ptRectMin, XYZ ptRectMax)
        {
            // Whether a text is inside the frame is judged by its insertion point (Positon), but
            // its edge distance is judged by its Center.
            var lstSearchItem = new List<ISearchItem>();

            // 筛选在范围内的文字，计算文字到中心的距离
            foreach (var item in m_lstTextInfo)
            {
                // 范围内容合理
                if (item.Positon.x.Greaterthan_Or_Equal(ptRectMin.X) &&
                    item.Positon.y.Greaterthan_Or_Equal(ptRectMin.Y) &&
                    item.Positon.x.Lessthan_Or_Equal(ptRectMax.X) &&
                    item.Positon.y.Lessthan_Or_Equal(ptRectMax.Y))
                {
                    // 文字长度控制
                    string strItemName = item.ItemName;
                    // Texts longer than the maximum are skipped before any distance is computed.
                    if (m_nTextMaxLen > 0 && strItemName.Length > m_nTextMaxLen)
                    {
                        continue;
                    }
                    if (m_nTextMinLen > 0 && strItemName.Length < m_nTextMinLen)
                    {
                        continue;
                    }

                    // 计算文本距离图框的坐标
                    var lstdis = new List<double>()
                    {
                        // 计算到x0 xmax y0 ymax线距离
                        Math.Abs(item.Center.x - ptRectMin.X),
                        Math.Abs(item.Center.x - ptRectMax.X),
                        Math.Abs(item.Center.y - ptRectMin.Y),
                        Math.Abs(item.Center.y - ptRectMax.Y)
                    };

                    // The text's distance to the nearest of the four frame edges. For a frame from
                    // (0,0) to (100,60) and a centre at (90,5), the distances are 90, 10, 5 and
                    // 55, so the value is 5.
                    item.CenterDisToFrame = lstdis.Min();

                    lstSearchItem.Add(item);
                }
            }

            return lstSearchItem;
        }

        /// <summary>
        /// 1.为了避免名称前后会有符号，所以用关键词匹配，返回符合条件的文字集合
        /// 2.搜索关键词前进行文字长度控制
        /// </summary>
        /// <param name="lstSearchItem"></param>
        /// <returns></returns>
        private Dictionary<string, List<ISearchItem>> GetItemByKeyWord(List<ISearchItem> lstSearchItem)
        {
            Dictionary<string, List<ISearchItem>> dicSearchItemByKeyWord = new Dictionary<string, List<ISearchItem>>();
            // The same manager is reused for every keyword query below.
            FuzzySearchManger fuzzySearchManger = new FuzzySearchManger(lstSearchItem, false, true, 50);

            // Length of the longest keyword with spaces removed. Max throws on an empty list,
            // which the caller rules out beforehand.
            int nMaxKeyLen = m_lstItemKeyWord.Max(item =>
            {
                string strItem = item.RemoveSpace();
                return strItem.Length;
            });

            foreach (var item in m_lstItemKeyWord)
            {
                // A keyword listed twice in the configuration is searched only once.
                if (dicSearchItemByKeyWord.Keys.Contains(item)) continue;

                var lstRes = new List<ISearchItem>();

                foreach (var itemTemp in fuzzySearchManger.Search(item))
                {
                    string name = itemTemp.ItemName.RemoveSpace();
                    // A match counts only when its space-stripped text is shorter than twice the
                    // longest keyword. With a longest keyword of 4 characters, matches of up to 7
                    // characters are kept.
                    if (name.Length < nMaxKeyLen * 2)
                    {
                        if (!lstRes.Contains(itemTemp))
                            lstRes.Add(itemTemp);
                    }
                }

                if (lstRes.IsEmpty()) continue;

                // 按距离外框的距离进行排序
                lstRes.Sort((itemX, itemY) =>
                {
                    var itemS = itemX as TextInfo;
                    var itemE = itemY as TextInfo;

                    return Geometry.LessThan(itemS.CenterDisToFrame, itemE.CenterDisToFrame, 0.0001)
                        ? -1
                        : Geometry.IsEqual(itemS.CenterDisToFrame, itemE.CenterDisToFrame, 0.0001)
                            ? 0
                            : 1;
                });

                dicSearchItemByKeyWord.Add(item, lstRes);
            }

            return dicSearchItemByKeyWord;
        }

        /// <summary>
        /// 校验和并返回文字内容
        /// </summary>
        /// <param name="textInfoItem"></param>
        /// <returns></returns>
        private bool GetContentForItem(out string strName,TextInfo textInfoItem, List<ISearchItem> lstSearch)
        {
            // Finds the neighbour of the matched text that best fits the name rules and returns
            // its text, not the matched text itself.
            strName = string.Empty;

            // 名称文字框的面积
            double dItemArea = Math.Max(textInfoItem.Height, textInfoItem.Width) * m_dItemAreaTimes;

            // 查找和名称文字相近的内容，用于角度校验
            List<ISearchItem> lstForCalAngle = new List<ISearchItem>();
            // A copy is made so that removing ignored texts leaves the caller's list untouched.
            lstForCalAngle.AddRange(lstSearch);
            FuzzySearchManger fuzzySearchManger = new FuzzySearchManger(lstSearch, false, true, 50);
            foreach (var item in m_lstIgnoreWord)
            {
                var lstRes = fuzzySearchManger.Search(item);
                foreach (var itemTemp in lstRes)
                {
                    lstForCalAngle.Remove(itemTemp);
                }
            }

            List<ISearchItem> lstNeedAngle = new List<ISearchItem>();
            // Drops candidates whose centre coincides with the matched text's centre or lies
            // beyond the search radius. It also drops candidates that share the matched text's
            // underlying object id.
            for (int i = 0; i < lstForCalAngle.Count; ++i)
            {
                // 判断是否为目标文字内容
                var item = lstForCalAngle[i] as TextInfo;

                // 计算和名称文字的距离，筛选
                double dCenterDis = item.Center.distanceTo(textInfoItem.Center);

                if (Geometry.IsEqual(dCenterDis, 0.0))
                {
                    continue;
                }

                if (Geometry.GreaterThan(dCenterDis, dItemArea))
                {
                    continue;
                }

                if (item.Text.objectId() == textInfoItem.Text.objectId())
                {
                    continue;
                }
                
                lstNeedAngle.Add(item);
            }

            #region 计算角度参数
            // 计算角度等参数
            Dictionary<TextInfo, RefInfo> dicTextRefInfo = new Dictionary<TextInfo, RefInfo>();
            // For each remaining neighbour, works out its direction and distances relative to the
            // matched text and keeps only those inside the configured window.
            for (int i = 0; i < lstNeedAngle.Count; i++)
            {
                var item = lstNeedAngle[i] as TextInfo;

                // 两个文字位置的实际距离
                double dPositionDis = item.Positon.distanceTo(textInfoItem.Positon);

                // 两个文字中心的距离
                double dCenterDis = item.Center.distanceTo(textInfoItem.Center);

                #region 计算相关角度
                // 计算两个文字的文字向量
                // 计算向量之前 得到是以名称段落为 0 度
                var vec = new XYZ(item.Center.x - textInfoItem.Positon.x, item.Center.y - textInfoItem.Positon.y, 0)
                    .Normalize();

                // 旋转得到相对文字的向量
                var vecNew = Geometry.RotateTo(vec, -(textInfoItem.ActualRotation + textInfoItem.FontRotation),
                    XYZ.BasisZ);
                // 得到向量的角度
                double dAngle = vecNew.AngleTo(XYZ.BasisX);
                
                // 判断顺时针旋转角度
                if (Geometry.GreaterThan(vecNew.Y, 0))
                    dAngle = 2 * Math.PI - dAngle;

                // 角度控制
                double dAngleStart = m_dStartAngle / 180 * Math.PI;
                double dAngleEnd = m_dEndAngle / 180 * Math.PI;
                // Rejects angles below the start and angles between the end and the start plus one
                // full turn. With -15° and 105°, only 0–105° and 345–360° pass.
                if ( dAngle < dAngleStart ||
                    ( dAngle > dAngleEnd && dAngle < dAngleStart + 2* Math.PI))
                {
                    continue;
                }


                #endregion

                // 计算两个文字的角度是否在名称文字的范围之内
                // 1.计算文字自身的角度（文字角度 + text 角度）
                double dDrawingTextAngle = textInfoItem.ActualRotation + textInfoItem.FontRotation;
                double dNeedTextAngle = item.ActualRotation;
                // The difference between the neighbour's rotation and the matched text's total
                // rotation. A negative difference is made positive, and a positive one becomes 2π
                // minus itself, so 0.5 becomes about 5.78.
                double dAngleDif = dNeedTextAngle - dDrawingTextAngle;
                if (Geometry.LessThan(dAngleDif, 0))
                {
                    dAngleDif = -1 * dAngleDif;
                }
                else if (Geometry.GreaterThan(dAngleDif, 0))
                {
                    dAngleDif = 2 * Math.PI - dAngleDif;
                }

                // 判断是否是 图
                bool bEndWithSpecial = item.ItemName.EndsWith("图");


                // 记录需要的关系
                RefInfo refInfo = new RefInfo(dAngle,dAngleDif,dPositionDis,dCenterDis, bEndWithSpecial,item.Depth);

                // Each neighbour object appears once in the list, so the key is added only once.
                dicTextRefInfo.Add(item, refInfo);
            }
            #endregion

            // 根据得到的角度距离关系，进行筛选
            if (dicTextRefInfo.IsEmpty())
            {
                return false;
            }
            var lstNeedText = dicTextRefInfo.Keys.ToList();
            // Ranks neighbours by lower Depth first. Ties go to one ending with 图, then to a
            // clearly nearer centre, judged with a tolerance of a third of the larger distance.
            // Remaining ties go to the smaller angle counted from the window's start.
            lstNeedText.Sort((x, y) =>
            {
                RefInfo refInfoX = dicTextRefInfo[x];
                RefInfo refInfoY = dicTextRefInfo[y];

                if (refInfoX.Depth < refInfoY.Depth)
                {
                    return -1;
                }
                else if (refInfoX.Depth > refInfoY.Depth)
                {
                    return 1;
                }
                else
                {
                    double dAngleStart = m_dStartAngle / 180 * Math.PI;

                    // Shifting by the start angle puts the window's start at zero. With a start of
                    // -15°, a neighbour at 350° becomes 365°, wraps to 5°, and ranks before one at
                    // 0°, which becomes 15°.
                    var aX = refInfoX.PosAngle - dAngleStart;
                    if (aX > 2 * Math.PI)
                    {
                        aX = aX - 2 * Math.PI;
                    }

                    var aY = refInfoY.PosAngle - dAngleStart;
                    if (aY > 2 * Math.PI)
                    {
                        aY = aY - 2 * Math.PI;
                    }


                    if (refInfoX.EndWithSpecialChar && !refInfoY.EndWithSpecialChar)
                    {
                        return -1;
                    }
                    else if (!refInfoX.EndWithSpecialChar && refInfoY.EndWithSpecialChar)
                    {
                        return 1;
                    }
                    else if (Geometry.LessThan(refInfoX.CenterDis, refInfoY.CenterDis,
                                 Math.Max(refInfoX.CenterDis,
                                     refInfoY.CenterDis) / 3))
                    {
                        return -1;
                    }
                    else if (Geometry.LessThan(refInfoY.CenterDis, refInfoX.CenterDis,
                                 Math.Max(refInfoX.CenterDis,
                                     refInfoY.CenterDis) / 3))
                    {
                        return 1;
                    }
                    else if (Geometry.LessThan(aX, aY))
                    {
                        return -1;
                    }
                    else if (Geometry.LessThan(aY, aX))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            });

            // The list is non-empty here, so the top-ranked neighbour's text is the answer.
            strName = lstNeedText[0].ItemName;

            return true;
        }
        
        /// <summary>
        /// 读取配置文件初始化信息
        /// </summary>
        /// <returns></returns>
        private void initDataByXML()
        {
            // The file is loaded in the constructor. A missing file, element or attribute makes
            // the constructor throw, because nothing here catches it.
            string strPath = Product.DataLocation + @"\PretreatmentModeling\DrawingTextDistinguish.xml";

            // 加载XML文档
            var doc = System.Xml.Linq.XDocument.Load(strPath);
            var root = doc.Element("DrawingTextDistinguish");

            // 获取长度限制
            var xlenLimit = root.Element("TextLenLimit");
            string strMinLen = xlenLimit.Attribute("Min").Value;
            string strMaxLen = xlenLimit.Attribute("Max").Value;
            // A value that fails to parse leaves the limit at 0, which turns that limit off.
            int.TryParse(strMinLen, out m_nTextMinLen);
            int.TryParse(strMaxLen, out m_nTextMaxLen);

            // 获取关键词
            var xItemKeyWords = root.Element("ItemKeyWords");
            var lstKeyWord = xItemKeyWords.Elements("ItemKeyWord").ToList();
            foreach (var item in lstKeyWord)
            {
                string text = item.Attribute("text").Value;
                m_lstItemKeyWord.Add(text);
            }

            // 获取过滤词汇
            var xContIF = root.Element("ContentIgnoreKeyWords");
            var lstKeyIF = xContIF.Elements("ContentIgnoreKeyWord").ToList(); 
            foreach (var item in lstKeyIF)
            {
                string text = item.Attribute("text").Value;
                m_lstIgnoreWord.Add(text);
            }

            var xRefPara = root.Element("ReferenceParameter");
            // 获取名称文字范围的框的面积（参考宽度和高度计算）
            var xItemAreaTimes = xRefPara.Element("ItemAreaTimes");
            string strTimes = xItemAreaTimes.Attribute("times").Value;
            // A value that fails to parse leaves 0, not the default of 10.
            double.TryParse(strTimes, out m_dItemAreaTimes);

            // 获取角度范围控制
            var xAngle = xRefPara.Element("Angle");
            string strStart = xAngle.Attribute("start").Value;
            // A value that fails to parse leaves the angle at 0 degrees rather than the default.
            double.TryParse(strStart, out m_dStartAngle);
            string strEnd = xAngle.Attribute("end").Value;
            double.TryParse(strEnd, out m_dEndAngle);
        }

        #endregion


    }
}
