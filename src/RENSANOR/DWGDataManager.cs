/*
 * Reads a DWG drawing through Teigha, finds the rectangular sheet frames drawn in it, and writes
 * the contents of each frame to its own DWG file. GetPolygonInnerValidObjs must run first: it
 * loads the file into m_db, erases proxy entities, and sorts model-space entities into
 * axis-parallel lines, closed polylines, block references and texts. Loops are then built from
 * closed polylines, from line networks and from nested blocks, and SearchSeparateLoops drops
 * overlapping ones. ExportBlockFrameDatabase2Files then reuses m_db and the texts gathered in
 * m_lstTextInfo to name each frame, select its entities and wblock them. Dispose releases both
 * databases.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Teigha.Core;
using Teigha.TD;
using YCRevitCode.RevitTopologySuite;
using YCCodeBase.TopologySuite;
using YC.LIB;
using YC.Revit.RevitExtension;
using TopologySearch;
using YCRGeometry;
using YCLIB.ProgressBar;
using System.Diagnostics;

namespace RENSANOR
{
    /// <summary>
    /// Holds state across two calls: the source database and collected texts filled by
    /// GetPolygonInnerValidObjs are read later by ExportBlockFrameDatabase2Files.
    /// </summary>
    class DWGDataManager : IDisposable
    {
        /// <summary>
        /// Static, so the Revit window handle is built once from the process main window and then
        /// shared by every instance.
        /// </summary>
        private static YCWindowHandle m_hWndRevit = null;
        /// <summary>
        /// Source database read from the DWG path in SelectAllModelspaceObject; every selection and
        /// wblock works on it, and Dispose releases it.
        /// </summary>
        OdDbDatabase m_db;
        /// <summary>
        /// Target of each wblock; per-frame databases are disposed right after writing, while the
        /// merged All.dwg database stays here until Dispose.
        /// </summary>
        OdDbDatabase m_dbResult;
        /// <summary>
        /// Path of the file most recently written, ending as the All.dwg path.
        /// </summary>
        string m_strBlockFramePath;
        /// <summary>
        /// Passed on to StructureLoopSearcher when loops are searched from loose lines.
        /// </summary>
        ExternalCommandData m_cmdData;
        /// <summary>
        /// Host services from the shared Teigha instance, used only to read the DWG file.
        /// </summary>
        ExHostAppServices m_hostApp;

        /// <summary>
        /// Used to send WM_SETFOCUS to the Revit window after the export progress bar is shown.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        public static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

        List<OdDbCurve> m_lstNewCurve = new List<OdDbCurve>();

        /// <summary>
        /// DWG文件导出保存路径
        /// </summary>
        private string SaveFilePath = YC.LIB.Product.UserDataLocation + @"\图纸预处理\";
        /// <summary>
        /// 最小图纸边框长度
        /// </summary>
        public static double m_dMinSheetEdgeLen = 14850;
        /// <summary>
        /// 最大图纸边框长度
        /// </summary>
        private double m_dMaxSheetEdgeLen = 237800;
        /// <summary>
        /// 简单轮廓最大单图层线条数
        /// </summary>
        private int m_nMaxLayerLineCount = 5000;

        /// <summary>
        /// 可能构成图框的闭合轮廓
        /// </summary>
        private List<LoopInfo> m_lstLoops = new List<LoopInfo>();
        /// <summary>
        /// 选取时对区域的外扩
        /// </summary>
        private double m_dSelectRangeExpand = 2500;
        /// <summary>
        /// 递归搜索块引用时的深度
        /// </summary>
        private int m_nSearchBlockrefDeepth = 2;

        /// <summary>
        /// 进度条
        /// </summary>
        private YCLIB.ProgressBar.ProgressBarForm m_dlgProgress = null;

        /// <summary>
        /// dwg图纸里的文字信息（用于获取该区域的图纸名称）
        /// </summary>
        private List<TextInfo> m_lstTextInfo = new List<TextInfo>();


        /// <summary>
        /// 构造函数
        /// </summary>
        public DWGDataManager(ExternalCommandData cmdData)
        {
            // Only stores the command data; nothing is read from disk until
            // GetPolygonInnerValidObjs is called.
            m_cmdData = cmdData;
        }

        /// <summary>
        /// 获取图框
        /// </summary>
        /// <param name="OdDbDataBasePath"></param>
        /// <param name="lstLoopsEdge"></param>
        public void GetPolygonInnerValidObjs(string OdDbDataBasePath, ref List<LoopInfo> lstLoopsEdge)
        {
            // Any exception disposes the progress dialog if it is still open and is then rethrown
            // unchanged to the caller.
            try
            {
                // Counts the ticks already sent to the bar, so the per-entity loop adds only the
                // difference between its target and this count.
                int progress = 0;//总共需要用到的进度条达到的值
                int pbMaximum = 100;//进度条最大值


                /* 进度条创建 */
                Process currentProcess = Process.GetCurrentProcess();
                // The main window of the current process becomes the owner of the progress dialog.
                IntPtr activeDocHandle = currentProcess.MainWindowHandle;

                YCWindowHandle windowHandle = new YCWindowHandle(activeDocHandle);
                m_dlgProgress = new YCLIB.ProgressBar.ProgressBarForm(pbMaximum, "正在读取图纸……", ProgressBarStyle.Blocks, true, false, false);
                m_dlgProgress.Show(windowHandle);
                m_dlgProgress.RefreshProgressBar();
                progress++;
                // Stopping from the dialog returns early and leaves lstLoopsEdge unchanged.
                if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                {
                    return;
                }

                /* 获取CAD图纸块集合和直线集合 */
                OdDbObjectIdArray idsInBoundary = SelectAllModelspaceObject(OdDbDataBasePath);
                m_dlgProgress.RefreshProgressBar();
                progress++;
                if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                {
                    return;
                }

                // Erased proxy entities are also removed from idsInBoundary, so the emptiness
                // check below sees only the remaining ids.
                EraseProxyEntities(idsInBoundary);
                // Empty when the model-space extents could not be computed or nothing was
                // selected; the method then returns with no loops added.
                if (idsInBoundary.IsEmpty())
                {
                    if (m_dlgProgress != null && !m_dlgProgress.IsDisposed)
                    {
                        m_dlgProgress.Dispose();
                    }
                    return;
                }
                m_dlgProgress.RefreshProgressBar();
                progress++;
                if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                {
                    return;
                }

                /***********************根据直线进一步获取图纸边框************************/

                List<OdDbLine> lstLines = new List<OdDbLine>();
                List<OdDbBlockReference> lstBlocks = new List<OdDbBlockReference>();
                List<List<OdDbLine>> lstPolylines = new List<List<OdDbLine>>();
                // Model-space entities are already in world coordinates, so the identity is the
                // base that nested block transforms are composed onto.
                OdGeMatrix3d blockTransform = OdGeMatrix3d.kIdentity;
                int nModelIndex = 0;
                int nModelCount = idsInBoundary.Count;
                // Ticks left for the entity loop; after the three ticks above this is 100 - 3 =
                // 97.
                int progressTarget = pbMaximum - progress;
                foreach (OdDbObjectId dbId in idsInBoundary)
                {
                    OdDbEntity entity = dbId.openObject() as OdDbEntity;

                    if (null == entity)
                    {
                        throw new Exception("读取图纸时发生错误。");
                    }

                    // Depth 0 marks top-level entities; texts go into m_lstTextInfo, which
                    // GetFrameInfo later uses to name frames.
                    GroupEntity(entity, blockTransform, 0, ref lstLines, ref lstBlocks, ref lstPolylines, ref m_lstTextInfo);

                    // Example: 200 entities, index 100, progressTarget 97 gives 48.5, ceiling 49;
                    // with progress at 3 that is 46 ticks, after which progress is 49.
                    double dValue = (double)nModelIndex / (double)nModelCount * progressTarget;
                    int nRealProgess = (int)Math.Ceiling(dValue) - progress;
                    for (int i = 0; i < nRealProgess; i++)
                    {
                        // Stops ticking once the bar maximum is reached, so rounding up never
                        // pushes it past 100.
                        if (progress >= pbMaximum)
                        {
                            break;
                        }

                        m_dlgProgress.RefreshProgressBar();
                        progress++;
                        if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                        {
                            return;
                        }
                    }

                    nModelIndex++;
                }

                /* 解析 */
                m_dlgProgress.Dispose();
                // Maximum of 2 plus one per top-level block: one tick after the polyline loops,
                // one after the line search, and one per block in GetLoopsByBlocks at depth 1.
                m_dlgProgress = new YCLIB.ProgressBar.ProgressBarForm(2 + lstBlocks.Count, "正在解析图纸……", ProgressBarStyle.Blocks, true, false, false);
                m_dlgProgress.Show(windowHandle);

                List<LoopInfo> loops = new List<LoopInfo>();

                /* 多段线转成环 */
                foreach (var item in lstPolylines)
                {
                    // Each closed polyline here already passed CheckPolyline, so every segment is
                    // axis-parallel and within the sheet-edge length range.
                    List<Curve> loop = new List<Curve>();

                    foreach (var line in item)
                    {
                        Teigha.Core.OdGePoint3d odpStart = line.startPoint();
                        Teigha.Core.OdGePoint3d odpEnd = line.endPoint();

                        // Points are flattened to z = 0 so that every loop lies in one plane for
                        // the later polygon operations.
                        Autodesk.Revit.DB.XYZ start = new Autodesk.Revit.DB.XYZ(odpStart.x, odpStart.y, 0);
                        Autodesk.Revit.DB.XYZ end = new Autodesk.Revit.DB.XYZ(odpEnd.x, odpEnd.y, 0);
                        Curve curve = YCLineEx.YCGetBound(start, end);
                        loop.Add(curve);
                    }

                    // Each closed polyline becomes one loop candidate, built with a tolerance of
                    // 0.0001.
                    LoopInfo nLoop = new LoopInfo(loop, 0.0001);
                    loops.Add(nLoop);
                }
                m_dlgProgress.RefreshProgressBar();
                if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                {
                    return;
                }

                List<List<Curve>> loopsLines = new List<List<Curve>>();
                // Loose lines and segments of open polylines are joined into closed loops; empty
                // results are skipped.
                if (SearchLoopByLines(lstLines, ref loopsLines))
                {
                    foreach (var item in loopsLines)
                    {
                        if (item.IsEmpty())
                        {
                            continue;
                        }

                        LoopInfo nLoop = new LoopInfo(item, 0.0001);
                        loops.Add(nLoop);
                    }
                }
                m_dlgProgress.RefreshProgressBar();
                if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                {
                    return;
                }

                List<LoopInfo> lstLoopByBlocks;
                // Searches model-space blocks and their nested blocks, down to
                // m_nSearchBlockrefDeepth levels, for more loop candidates.
                GetLoopsByBlocks(blockTransform, lstBlocks, 0, out lstLoopByBlocks);
                loops.AddRange(lstLoopByBlocks);



                /*******************筛选轮廓***********************/
                if (SearchSeparateLoops(loops, out List<LoopInfo> lstSeparateLoops))
                {
                    // SearchSeparateLoops always returns true, so the filtered loops are always
                    // appended to the caller's list.
                    lstLoopsEdge.AddRange(lstSeparateLoops);
                }
                // A normal finish closes the parsing dialog; the exception path below does the
                // same before rethrowing.
                m_dlgProgress.Dispose();
            }
            catch (Exception)
            {
                if (m_dlgProgress != null && !m_dlgProgress.IsDisposed)
                {
                    m_dlgProgress.Dispose();
                }
                throw;
            }
        }

        /// <summary>
        /// 导出成CAD文件
        /// </summary>
        /// <param name="lstLoopsEdge"></param>
        /// <param name="OdDbDataBasePath"></param>
        /// <returns></returns>
        public List<ViewImpDWGInfo> ExportBlockFrameDatabase2Files(List<LoopInfo> lstLoopsEdge, string OdDbDataBasePath, out string AimSaveFilePath)
        {
            AimSaveFilePath = string.Empty;
            List<ViewImpDWGInfo> lstViewInfo = new List<ViewImpDWGInfo>();
            //获取图框
            lstLoopsEdge.Sort((LoopInfo x, LoopInfo y) =>
            {
                // Tolerance of 14850 * 0.05 = 742.5. Frames are ordered by left edge, then
                // top-first within one column. Example: A at (0, 50000) and B at (500, 10000)
                // differ by 500 in X, so the X values count as equal, and A comes first because
                // its Y is higher.
                double dHffSheetEdgeLen = m_dMinSheetEdgeLen * 0.05;
                // Null entries compare as equal and so keep no defined place.
                if (x == null || y == null)
                {
                    return 0;
                }
                if (Geometry.LessThan(x.RectMin.X, y.RectMin.X, dHffSheetEdgeLen))
                {
                    return -1;
                }
                else if (Geometry.IsEqual(x.RectMin.X, y.RectMin.X, dHffSheetEdgeLen) && Geometry.GreaterThan(x.RectMin.Y, y.RectMin.Y, dHffSheetEdgeLen))
                {
                    return -1;
                }
                return Geometry.IsEqual(x.RectMin.X, y.RectMin.X, dHffSheetEdgeLen) && Geometry.IsEqual(x.RectMin.Y, y.RectMin.Y, dHffSheetEdgeLen) ? 0 : 1;
            });
            List<FrameInfo> lstFrameData = new List<FrameInfo>();
            // Only four-curve loops become frames; on failure an empty list is returned and
            // AimSaveFilePath stays empty.
            if (!GetFrameInfo(ref lstFrameData, lstLoopsEdge))
            {
                return lstViewInfo;
            }
            List<OdDbObjectIdArray> lstObjIdWblock = new List<OdDbObjectIdArray>();
            // One progress step per frame.
            ProgressBarForm progressBar = new ProgressBarForm(lstFrameData.Count);
            try
            {
                // Built only on the first export in the process and then reused through the static
                // field.
                if (m_hWndRevit == null)
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    IntPtr activeDocHandle = currentProcess.MainWindowHandle;
                    m_hWndRevit = new YCWindowHandle(activeDocHandle);
                }

                progressBar.Show(m_hWndRevit);
                // 0x7 is WM_SETFOCUS; it is sent to the Revit window right after the progress bar
                // is shown.
                const int WM_SETFOCUS = 0x7;
                SendMessage(m_hWndRevit.Handle, WM_SETFOCUS, IntPtr.Zero, IntPtr.Zero);


                //保存文件到程序目录下的临时文件夹（预处理文件）
                int nIdx = OdDbDataBasePath.LastIndexOf('\\');
                string strFileName = OdDbDataBasePath.Substring(nIdx + 1);

                int nFileIdex = strFileName.LastIndexOf('.');
                strFileName = strFileName.Remove(nFileIdex);
                SaveFilePath = string.Format(YC.LIB.Product.UserDataLocation + @"\图纸预处理_{0}\", strFileName);
                // An existing folder for the same drawing is deleted with everything in it and
                // recreated, so files left by an earlier run are removed.
                if (Directory.Exists(SaveFilePath))
                {
                    Directory.Delete(SaveFilePath, true);
                    Directory.CreateDirectory(SaveFilePath);
                }
                else
                    Directory.CreateDirectory(SaveFilePath);

                int nIndex = 0;
                for (int i = 0; i < lstFrameData.Count; i++)
                {
                    nIndex++;
                    // m_dbResult is replaced on each pass; each per-frame database is disposed
                    // after it is written.
                    m_dbResult = null;
                    ViewImpDWGInfo viewInfo = new ViewImpDWGInfo();
                    // 模拟选择对象 
                    Teigha.TD.OdDbSelectionSet selectionSet = Teigha.TD.OdDbSelectionSet.select(m_db.activeViewportId(), lstFrameData[i].Pt3d, Teigha.Core.OdDbVisualSelection.Mode.kWPoly);
                    OdDbObjectIdArray idsInFrame = selectionSet.objectIdArray();
                    // Kept so that every frame's ids can be merged into All.dwg afterwards.
                    lstObjIdWblock.Add(idsInFrame);
                    // Copies the selected entities into a new database, keeping the source
                    // insertion base point.
                    m_dbResult = m_db.wblock(idsInFrame, m_db.getINSBASE());
                    // Files are numbered from 1 in the sorted frame order: 图纸1.dwg, 图纸2.dwg, and
                    // so on.
                    m_strBlockFramePath = SaveFilePath + "图纸" + nIndex.ToString() + ".dwg";

                    // Written in the same DWG version as the source file.
                    m_dbResult.writeFile(m_strBlockFramePath, SaveType.kDwg, m_db.originalFileVersion(), false);
                    m_dbResult.Dispose();

                    viewInfo.m_ArPoint3d = lstFrameData[i].Pt3d;
                    viewInfo.m_lstCurve = lstFrameData[i].lstCurve;
                    viewInfo.m_strDWGPath = m_strBlockFramePath;
                    // The name comes from GetFrameInfo, already made unique by a number suffix.
                    viewInfo.m_strDWGName = lstFrameData[i].DrawingName;
                    lstViewInfo.Add(viewInfo);
                    progressBar.setProgressBar();
                }
                progressBar.Close();
                progressBar.Dispose();
            }
            catch (Exception)
            {
                progressBar.Close();
                progressBar.Dispose();
                // 拆图失败：返回空集合，由调用处报告
                return new List<ViewImpDWGInfo>();
            }
            // Set only after every frame file was written successfully.
            AimSaveFilePath = SaveFilePath;
            #region 保存所有块引用成CAD文件
            m_dbResult = null;
            // Ids of all frames are merged; an entity inside two overlapping expanded frames is
            // added once per frame.
            OdDbObjectIdArray idsAll = new OdDbObjectIdArray();
            foreach (var i in lstObjIdWblock)
            {
                foreach (var j in i)
                {
                    idsAll.Add(j);
                }
            }
            // This merged database stays in m_dbResult and is released by Dispose, not here.
            m_dbResult = m_db.wblock(idsAll, m_db.getINSBASE());
            m_dbResult.setLWDISPLAY(true);
            OdDbBlockTableRecord modelSpace = m_dbResult.getModelSpaceId().openObject(OpenMode.kForWrite) as OdDbBlockTableRecord;
            m_strBlockFramePath = SaveFilePath + "All.dwg";

            // Runs outside the try block, so a failure writing All.dwg propagates to the caller.
            m_dbResult.writeFile(m_strBlockFramePath, SaveType.kDwg, m_db.originalFileVersion(), false);

            #endregion
            return lstViewInfo;
        }

        /// <summary>
        /// Safe to call more than once because each field is set to null after it is released.
        /// </summary>
        public void Dispose()
        {
            if (m_db != null)
            {
                m_db.Dispose();
                m_db = null;
            }
            if (null != m_dbResult)
            {
                m_dbResult.Dispose();
                m_dbResult = null;
            }

        }

        /// <summary>
        /// Opens the referenced block definition for write and walks all of its entities, recursing
        /// into nested references with no depth limit; a definition referenced several times is
        /// walked once per reference.
        /// </summary>
        private void EraseProxyEntitiesByBlockRef(OdDbBlockReference odDbBlockRef)
        {
            OdDbBlockTableRecord blockTableRecord = (OdDbBlockTableRecord)odDbBlockRef.blockTableRecord().openObject(OpenMode.kForWrite);

            // 遍历块中的所有实体
            OdDbObjectIterator iterator = blockTableRecord.newIterator();
            iterator.start();
            while (!iterator.done())
            {
                // Passing false skips erased entities, which come back as null.
                OdDbEntity entity = iterator.entity(OpenMode.kForWrite, false);
                if (null == entity)
                {
                    // The iterator must be stepped before continue, or the loop would stay on the
                    // same entity forever.
                    iterator.step();
                    continue;
                }

                // 检查实体是否为Proxy对象
                if (entity is OdDbProxyEntity)
                {
                    OdDbProxyEntity proxyEntity = entity as OdDbProxyEntity;
                    // Only proxies that refuse cloning but allow erasing are erased.
                    if (false == proxyEntity.cloningAllowed() && true == proxyEntity.eraseAllowed())
                    {
                        entity.erase(true);
                    }
                }
                else if (entity is OdDbBlockReference)
                {
                    // 如果是块引用，递归检查嵌套的块中的实体
                    EraseProxyEntitiesByBlockRef(entity as OdDbBlockReference);
                }

                iterator.step();
            }
        }

        /// <summary>
        /// Cleans the top-level ids first, then the linetype table; erased top-level proxies are
        /// also removed from the caller's id array.
        /// </summary>
        private void EraseProxyEntities(OdDbObjectIdArray idsInBoundary)
        {
            try
            {
                for (int i = 0; i < idsInBoundary.Count; ++i)
                {
                    // 先获取每个dbid下面的实体数
                    OdDbEntity oldEntityPtr = idsInBoundary[i].safeOpenObject(OpenMode.kForWrite) as OdDbEntity;
                    if (null == oldEntityPtr)
                    {
                        continue;
                    }

                    // 检查实体是否为Proxy对象
                    if (oldEntityPtr is OdDbProxyEntity)
                    {
                        OdDbProxyEntity proxyEntity = oldEntityPtr as OdDbProxyEntity;
                        if (false == proxyEntity.cloningAllowed() && true == proxyEntity.eraseAllowed())
                        {
                            oldEntityPtr.erase(true);
                            idsInBoundary.RemoveAt(i);
                            // Steps the index back after RemoveAt so the entity shifted into slot
                            // i is not skipped. Example: [a, P, b] at i = 1 erases P, giving [a,
                            // b]; i drops to 0 and the loop goes on with b at 1.
                            --i;
                        }
                    }
                    else if (oldEntityPtr is OdDbBlockReference)
                    {
                        // 如果是块引用，递归检查嵌套的块中的实体
                        EraseProxyEntitiesByBlockRef(oldEntityPtr as OdDbBlockReference);
                    }
                }

                // 查找线型table
                OdDbObjectId lineTableId = m_db.getLinetypeTableId();
                OdDbLinetypeTable linetypeTable = lineTableId.safeOpenObject(OpenMode.kForWrite) as OdDbLinetypeTable;
                OdDbSymbolTableIterator ltIterator = linetypeTable.newIterator();
                for (ltIterator.start(); false == ltIterator.done(); ltIterator.step())
                {
                    // 每条线型，先获取它的拓展字典
                    OdDbLinetypeTableRecord linetypeTableRecord =
                        ltIterator.getRecordId().safeOpenObject() as OdDbLinetypeTableRecord;

                    // 获取字典
                    OdDbObjectId dictionaryId = linetypeTableRecord.extensionDictionary();
                    if (dictionaryId.isNull())
                    {
                        continue;
                    }

                    OdDbDictionary dictionary = dictionaryId.safeOpenObject(OpenMode.kForWrite) as OdDbDictionary;
                    if (null == dictionary)
                    {
                        continue;
                    }

                    // 遍历记录
                    bool bNeedEraseDictionary = false;
                    OdDbDictionaryIterator dictionaryIterator = dictionary.newIterator();
                    for (; false == dictionaryIterator.done(); dictionaryIterator.next())
                    {
                        OdRxObject oldEntityPtr = dictionaryIterator.getObject();
                        if (oldEntityPtr is OdDbProxyObject)
                        {
                            bNeedEraseDictionary = true;
                            break;
                        }
                    }
                    if (bNeedEraseDictionary)
                    {
                        dictionary.erase(true);
                    }
                }
            }
            catch (Exception)
            {
                // Every exception, including those from the Teigha calls above, is replaced by
                // this single message, and the original is dropped.
                throw new Exception("未能清理代理对象，无法进行拆图");
            }
        }

        /// <summary>
        /// Loads the file into m_db and returns the ids of everything inside or crossing a polygon
        /// slightly larger than the model-space extents.
        /// </summary>
        private OdDbObjectIdArray SelectAllModelspaceObject(string OdDbDataBasePath)
        {
            m_hostApp = App.TeighaServices.TeighaServicesInstance.HostAppServices;
            // 读取CAD文件的数据
            m_db = m_hostApp.readFile(OdDbDataBasePath);
            // Sets the UCS to the top view so that the XY selection polygons below work in plan.
            m_db.setCurrentUCS(OrthographicView.kTopView);
            OdDbObjectId activeVpId = m_db.activeViewportId();
            // 获取该Id对应的对象
            OdDbObject tmpObj = activeVpId.openObject(OpenMode.kForWrite);
            // 将得到的数据转化为视图的数据
            OdDbViewportTableRecord headerVp = tmpObj as OdDbViewportTableRecord;

            OdDbBlockTableRecord modelSpace = m_db.getModelSpaceId().safeOpenObject(OpenMode.kForWrite) as OdDbBlockTableRecord;
            OdGeExtents3d ext = new OdGeExtents3d();
            // If the extents cannot be computed, an empty array is returned, but m_db has already
            // been loaded.
            if (Teigha.Core.OdError.eOk != modelSpace.getGeomExtents(ext))
                return new OdDbObjectIdArray();
            OdGePoint3d[] ptCollect = new OdGePoint3d[4];
            double dLength = ext.maxPoint().x - ext.minPoint().x;
            double dWidth = ext.maxPoint().y - ext.minPoint().y;
            // Margin of 1% of the larger side. Example: extents 0..100000 by 0..50000 give 1000,
            // so the polygon runs from (-1000, -1000) to (101000, 51000).
            double dExport = Math.Max(dLength, dWidth) * 0.01;
            ptCollect[0] = new OdGePoint3d(ext.minPoint().x - dExport, ext.minPoint().y - dExport, 0);
            ptCollect[1] = new OdGePoint3d(ext.minPoint().x - dExport, ext.maxPoint().y + dExport, 0);
            ptCollect[2] = new OdGePoint3d(ext.maxPoint().x + dExport, ext.maxPoint().y + dExport, 0);
            ptCollect[3] = new OdGePoint3d(ext.maxPoint().x + dExport, ext.minPoint().y - dExport, 0);

            // 获取模型范围的所有图元的id
            OdDbSelectionSet selectionSet = OdDbSelectionSet.select(m_db.activeViewportId(), ptCollect, OdDbVisualSelection.Mode.kCPoly);
            // 返回当前选择集中的ObjectId数组
            OdDbObjectIdArray ids = selectionSet.objectIdArray();
            return ids;
        }

        /// <summary>
        /// Turns each four-curve loop into a FrameInfo holding a unique name, the expanded
        /// selection polygon, the edges as DWG lines, and the base point RectMin. Any exception
        /// returns false, possibly after some frames were already added.
        /// </summary>
        private bool GetFrameInfo(ref List<FrameInfo> lstFrameData, List<LoopInfo> lstLoopsEdge)
        {
            try
            {
                DrawingTextDistinguish distinguish = new DrawingTextDistinguish(m_lstTextInfo);
                //存储图片名重复的数量
                Dictionary<string, int> dicRepeatName = new Dictionary<string, int>();
                foreach (var loopInfo in lstLoopsEdge)
                {
                    int i = 0;
                    int nCount = loopInfo.Curves.Count;
                    // Only four-edge loops are used as frames; all other loops are ignored.
                    if (!nCount.Equals(4)) continue;
                    FrameInfo frameInfo = new FrameInfo();

                    //获取图纸名称
                    string strDrawingName = string.Empty;
                    // Looks for the drawing name among the collected texts that fall inside the
                    // loop's bounding rectangle.
                    bool bHasFoundName = distinguish.GetDrawingNameInFrame(out strDrawingName, loopInfo.RectMin, loopInfo.RectMax);
                    if (string.IsNullOrEmpty(strDrawingName))
                    {
                        strDrawingName = "图纸";
                    }

                    // The first use of a name keeps it, and later uses get a counter. Example:
                    // three "平面图" frames become "平面图", "平面图1" and "平面图2".
                    int nNameSameCount = 0;
                    if (dicRepeatName.Count != 0 && dicRepeatName.ContainsKey(strDrawingName))
                    {
                        nNameSameCount = dicRepeatName[strDrawingName];
                        dicRepeatName[strDrawingName] = nNameSameCount + 1;
                        strDrawingName += nNameSameCount;
                    }
                    else dicRepeatName.Add(strDrawingName, 1);
                    frameInfo.DrawingName = strDrawingName;


                    //获取偏移点
                    Teigha.Core.OdGePoint3d[] temPoint3D = new Teigha.Core.OdGePoint3d[nCount];
                    // Moves each corner outward along both edges that meet there. This holds when
                    // each curve starts where the previous one ends.
                    for (; i < nCount; i++)
                    {
                        Curve frameCurve = loopInfo.Curves[i];
                        Curve frameCurvePrevious = (i == 0) ? loopInfo.Curves[nCount - 1] : loopInfo.Curves[i - 1];
                        Autodesk.Revit.DB.XYZ tem = frameCurve.GetEndPoint(0);
                        Autodesk.Revit.DB.XYZ temEnd = frameCurve.GetEndPoint(1);
                        Autodesk.Revit.DB.XYZ temNoraml = (tem - temEnd).Normalize();
                        Autodesk.Revit.DB.XYZ temPreNorNormalize = (tem - frameCurvePrevious.GetEndPoint(0)).Normalize();

                        // Example: for the rectangle (0,0)→(100000,0)→(100000,70000)→(0,70000),
                        // curve 0 gives direction (-1,0) and the previous edge gives (0,-1), so
                        // with 2500 the corner moves to (-2500,-2500).
                        Autodesk.Revit.DB.XYZ temExpandPoint = tem + temNoraml * m_dSelectRangeExpand + temPreNorNormalize * m_dSelectRangeExpand;
                        temPoint3D[i] = new Teigha.Core.OdGePoint3d(temExpandPoint.X, temExpandPoint.Y, temExpandPoint.Z);

                        Teigha.Core.OdGePoint3d temPointStart = new Teigha.Core.OdGePoint3d(tem.X, tem.Y, 0);
                        Teigha.Core.OdGePoint3d temPointEnd = new Teigha.Core.OdGePoint3d(temEnd.X, temEnd.Y, 0);
                        // Each frame edge is also kept as a DWG line at z = 0 for the view info.
                        OdDbLine templine = OdDbLine.createObject();
                        templine.setStartPoint(temPointStart);
                        templine.setEndPoint(temPointEnd);
                        frameInfo.lstCurve.Add(templine);
                    }
                    frameInfo.Pt3d = temPoint3D;
                    frameInfo.ptBase = new Teigha.Core.OdGePoint3d(loopInfo.RectMin.X, loopInfo.RectMin.Y, 0);
                    lstFrameData.Add(frameInfo);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Depth is incremented before the check. A top-level call with 0 handles model-space
        /// blocks at depth 1 and their nested blocks at 2; deeper levels (3 &gt; 2) return an empty
        /// list.
        /// </summary>
        private void GetLoopsByBlocks(OdGeMatrix3d mtrTrans, List<OdDbBlockReference> lstBlocks, int nDeepth, out List<LoopInfo> lstLoopByBlocks)
        {
            lstLoopByBlocks = new List<LoopInfo>();
            if (++nDeepth > m_nSearchBlockrefDeepth)
            {
                return;
            }

            for (int i = 0; i < lstBlocks.Count; i++)
            {
                OdDbBlockReference odDbBlockRef = lstBlocks[i];

                // Composes the parent transform with this reference's own transform, so that
                // block-definition coordinates map to world coordinates.
                OdGeMatrix3d mtr = odDbBlockRef.blockTransform().preMultBy(mtrTrans);

                // A sheet-sized block lying inside a loop already found in this call is skipped,
                // along with all of its contents.
                if (CheckBolck(odDbBlockRef, mtrTrans, lstLoopByBlocks))
                {
                    continue;
                }

                List<OdDbLine> odDbLines;
                List<OdDbBlockReference> odDbBlocks;
                List<List<OdDbLine>> odDbPolyLines;
                // The definition's entities are grouped with the composed transform, so lines and
                // polyline segments come out in world coordinates.
                GetEntitisByBlock(odDbBlockRef, mtr, nDeepth, out odDbLines, out odDbBlocks, out odDbPolyLines);

                /* 多段线转成环 */
                foreach (var item in odDbPolyLines)
                {
                    List<Curve> loop = new List<Curve>();

                    foreach (var line in item)
                    {
                        Teigha.Core.OdGePoint3d odpStart = line.startPoint();
                        Teigha.Core.OdGePoint3d odpEnd = line.endPoint();

                        Autodesk.Revit.DB.XYZ start = new Autodesk.Revit.DB.XYZ(odpStart.x, odpStart.y, 0);
                        Autodesk.Revit.DB.XYZ end = new Autodesk.Revit.DB.XYZ(odpEnd.x, odpEnd.y, 0);
                        Curve curve = YCLineEx.YCGetBound(start, end);
                        loop.Add(curve);
                    }

                    LoopInfo nLoop = new LoopInfo(loop, 0.0001);
                    lstLoopByBlocks.Add(nLoop);
                }


                List<List<Curve>> loopsLines = new List<List<Curve>>();
                if (SearchLoopByLines(odDbLines, ref loopsLines))
                {
                    foreach (var item in loopsLines)
                    {
                        LoopInfo nLoop = new LoopInfo(item, 0.0001);
                        lstLoopByBlocks.Add(nLoop);
                    }
                }


                List<LoopInfo> loopsTemByBlock;
                // Recurses with the composed transform so that deeper blocks stack all the
                // transforms above them.
                GetLoopsByBlocks(mtr, odDbBlocks, nDeepth, out loopsTemByBlock);
                lstLoopByBlocks.AddRange(loopsTemByBlock);

                // Ticks only for top-level blocks, which matches the "2 + lstBlocks.Count"
                // maximum. A stop returns the loops gathered so far, and the caller goes on with
                // them.
                if (nDeepth == 1)
                {
                    m_dlgProgress.RefreshProgressBar();
                    if (m_dlgProgress.IsDisposed && m_dlgProgress.m_stopTag)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when the block's world extents are strictly within the sheet-size
        /// range on both sides and fit inside some loop's bounding rectangle. Example: a 20000 ×
        /// 15000 block inside a loop spanning 0..100000 returns true.
        /// </summary>
        private bool CheckBolck(OdDbBlockReference odDbBlock, OdGeMatrix3d mtrTrans, List<LoopInfo> lstRefLoops)
        {
            OdGeExtents3d geExtRef = new OdGeExtents3d();
            // If the extents cannot be computed, false is returned, so the block's contents are
            // still searched.
            if (Teigha.Core.OdError.eOk != odDbBlock.getGeomExtents(geExtRef))
            {
                return false;
            }
            // The reference's extents are in its parent's space; mtrTrans maps them to world
            // coordinates.
            geExtRef.transformBy(mtrTrans);

            Autodesk.Revit.DB.XYZ ptRefMin = new Autodesk.Revit.DB.XYZ(geExtRef.minPoint().x, geExtRef.minPoint().y, 0);
            Autodesk.Revit.DB.XYZ ptRefMax = new Autodesk.Revit.DB.XYZ(geExtRef.maxPoint().x, geExtRef.maxPoint().y, 0);

            double dDeltaX = ptRefMax.X - ptRefMin.X;
            double dDeltaY = ptRefMax.Y - ptRefMin.Y;
            if (dDeltaX <= m_dMinSheetEdgeLen || dDeltaY <= m_dMinSheetEdgeLen || dDeltaX >= m_dMaxSheetEdgeLen || dDeltaY >= m_dMaxSheetEdgeLen)
            {
                return false;
            }

            for (int i = 0; i < lstRefLoops.Count; i++)
            {
                LoopInfo loop = lstRefLoops[i];
                if (IsRectBeIncluded(ptRefMin, ptRefMax, loop.RectMin, loop.RectMax))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gathers the definition's entities read-only; on an exception the lists keep whatever was
        /// collected before it.
        /// </summary>
        private void GetEntitisByBlock(OdDbBlockReference oddbRef, OdGeMatrix3d mtrTrans, int nDeepth, out List<OdDbLine> lstLines, out List<OdDbBlockReference> lstBlocks, out List<List<OdDbLine>> lstPolylines)
        {
            lstLines = new List<OdDbLine>();
            lstBlocks = new List<OdDbBlockReference>();
            lstPolylines = new List<List<OdDbLine>>();

            try
            {
                OdDbBlockTableRecord blockTableRecord = (OdDbBlockTableRecord)oddbRef.blockTableRecord().openObject(OpenMode.kForRead);
                OdDbObjectIterator dbIt = blockTableRecord.newIterator();
                for (dbIt.start(); !dbIt.done(); dbIt.step())
                {
                    OdDbEntity entity = dbIt.entity(OpenMode.kForRead, false);
                    if (null == entity)
                    {
                        continue;
                    }

                    GroupEntity(entity, mtrTrans, nDeepth, ref lstLines, ref lstBlocks, ref lstPolylines, ref m_lstTextInfo);
                }
            }
            catch { }   //父块引用的父块引用的块可能已经被删掉，会出现报错，此处忽略所有异常。
        }

        /// <summary>
        /// Types are matched exactly by GetType, so subclasses of these types fall through and are
        /// ignored. Block references are stored untransformed, because their transform is applied
        /// when GetLoopsByBlocks recurses.
        /// </summary>
        private void GroupEntity(OdDbEntity entity, OdGeMatrix3d matrix, int nDepth, ref List<OdDbLine> lstLines, ref List<OdDbBlockReference> lstBlocks, ref List<List<OdDbLine>> lstPolylines, ref List<TextInfo> lstTextInfo)
        {
            if (entity.GetType() == typeof(OdDbBlockReference))
            {
                OdDbBlockReference dbBlock = OdDbBlockReference.cast(entity);
                lstBlocks.Add(dbBlock);
            }
            else if (entity.GetType() == typeof(OdDbPolyline))
            {
                OdDbPolyline polyLine = OdDbPolyline.cast(entity);

                List<OdDbLine> lstPlyCrv = new List<OdDbLine>();
                // A polyline is kept only if every exploded segment is a valid sheet edge. Closed
                // ones become loop candidates, and open ones add their segments as loose lines.
                if (!CheckPolyline(out lstPlyCrv, polyLine, matrix))
                {
                    return;
                }
                if (polyLine.isClosed())
                {
                    lstPolylines.Add(lstPlyCrv);
                }
                else
                {
                    lstLines.AddRange(lstPlyCrv);
                }

            }
            else if (entity.GetType() == typeof(OdDbLine))
            {
                OdDbLine odDbLine = OdDbLine.cast(entity);
                // The line is cloned before transforming so that the database entity is not moved.
                OdDbLine odDbLineClone = (OdDbLine)odDbLine.clone();
                odDbLineClone.transformBy(matrix);
                if (IsSheetEdge(odDbLineClone))
                {
                    lstLines.Add(odDbLineClone);
                }
            }
            else if (entity.GetType() == typeof(OdDbText))
            {
                OdDbText odDbText = OdDbText.cast(entity);
                OdDbText odDbTextClone = (OdDbText)odDbText.clone();
                // The depth and transform are stored with the text so that it can be placed in
                // world coordinates later.
                TextInfo tempInfo = new TextInfo(odDbTextClone, nDepth, matrix);
                lstTextInfo.Add(tempInfo);
            }
            else if (entity.GetType() == typeof(OdDbMText))
            {
                OdDbMText odDbMText = OdDbMText.cast(entity);
                OdDbMText odDbTextClone = (OdDbMText)odDbMText.clone();
                TextInfo tempInfo = new TextInfo(odDbTextClone, nDepth, matrix);
                lstTextInfo.Add(tempInfo);
            }
        }

        /// <summary>
        /// Explodes the polyline and accepts it only if every piece is a line that passes
        /// IsSheetEdge after transforming. Example: a rectangle with one rounded corner explodes
        /// into an arc, so it is rejected.
        /// </summary>
        private bool CheckPolyline(out List<OdDbLine> lstPlyCrv, OdDbPolyline dbPl, OdGeMatrix3d blockTransform)
        {
            lstPlyCrv = new List<OdDbLine>();
            OdRxObjectPtrArray explodeEncs = new OdRxObjectPtrArray();
            if (OdError.eOk != dbPl.subExplode(explodeEncs))
            {
                return false;
            }

            foreach (OdRxObject encObj in explodeEncs)
            {
                OdDbLine odDbLine = OdDbLine.cast(encObj);
                if (null != odDbLine)
                {
                    OdDbLine odDbLineClone = (OdDbLine)odDbLine.clone();
                    odDbLineClone.transformBy(blockTransform);
                    if (!IsSheetEdge(odDbLineClone))
                    {
                        lstPlyCrv.Clear();
                        return false;
                    }

                    lstPlyCrv.Add(odDbLineClone);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accepts only lines parallel to X or Y whose length is strictly between 14850 and 237800.
        /// Example: 84100 passes, 420000 fails.
        /// </summary>
        private bool IsSheetEdge(OdDbLine oddbLine)
        {
            // 图纸边缘的线需要水平或垂直
            OdGePoint3d ptStart = oddbLine.startPoint();
            OdGePoint3d ptEnd = oddbLine.endPoint();

            Autodesk.Revit.DB.XYZ xyzStart = new Autodesk.Revit.DB.XYZ(ptStart.x, ptStart.y, ptStart.z);
            Autodesk.Revit.DB.XYZ xyzEnd = new Autodesk.Revit.DB.XYZ(ptEnd.x, ptEnd.y, ptEnd.z);

            Autodesk.Revit.DB.XYZ normal = (xyzEnd - xyzStart).Normalize();

            if (!Geometry.IsParallel(normal, Autodesk.Revit.DB.XYZ.BasisX) && !Geometry.IsParallel(normal, Autodesk.Revit.DB.XYZ.BasisY))
            {
                return false;
            }

            // 轮廓上的线不能太短，也不能太长
            double dEdgeLength = xyzStart.DistanceTo(xyzEnd);
            if (Geometry.Lessthan_Or_Equal(dEdgeLength, m_dMinSheetEdgeLen) || Geometry.Greaterthan_Or_Equal(dEdgeLength, m_dMaxSheetEdgeLen))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares every pair of loops. When the reported relation is not CONTAIN and the two
        /// share at least 1 unit of area, the loop with the smaller or equal bounding area is
        /// removed. Always returns true.
        /// </summary>
        private bool SearchSeparateLoops(List<LoopInfo> loops, out List<LoopInfo> lstSeparateLoops)
        {
            lstSeparateLoops = new List<LoopInfo>();

            List<LoopInfo> lstLoop = new List<LoopInfo>();
            lstLoop.AddRange(loops);

            for (int i = 0; i < lstLoop.Count; i++)
            {
                LoopInfo loop = lstLoop[i];
                for (int j = 0; j < lstLoop.Count; j++)
                {
                    if (j == i)
                    {
                        continue;
                    }

                    LoopInfo loopOther = lstLoop[j];

                    // Both CurveLoops are rebuilt for every pair, so the cost grows with the
                    // square of the loop count.
                    CurveLoop curveLoop = CurveLoop.Create(loop.Curves);
                    RevitPolygonDataBean polygonBean = new RevitPolygonDataBean(curveLoop);

                    CurveLoop curveLoopOther = CurveLoop.Create(loopOther.Curves);
                    RevitPolygonDataBean polygonBeanOther = new RevitPolygonDataBean(curveLoopOther);

                    TopologyRelateKindEnum topologyRelate = TopologyRelateKindEnum.CONTAIN;
                    RevitPolygonRelateOperater pgRelateOperate = new RevitPolygonRelateOperater();
                    bool bFind = pgRelateOperate.TryGetPolygonRelate(polygonBean, polygonBeanOther, out topologyRelate);
                    if (!bFind)
                    {
                        continue;
                    }

                    if (topologyRelate != TopologyRelateKindEnum.CONTAIN)
                    {
                        RevitPolygonBooleanOperater boolOperate = new RevitPolygonBooleanOperater();
                        List<RevitPolygonDataBean> lstResults;
                        bFind = boolOperate.TryGetBooleanResult(polygonBean, polygonBeanOther, BooleanOperatorKindEnum.INTERSECTION, out lstResults);
                        if (!bFind || lstResults.IsEmpty())
                        {
                            continue;
                        }

                        double dArea = 0;
                        dArea = lstResults.Sum(data =>
                        {
                            if (!data.Area.HasValue)
                            {
                                return 0;
                            }

                            return data.Area.Value;
                        });

                        // Loops that only touch along an edge have zero shared area and are both
                        // kept.
                        if (dArea < 1)
                        {
                            continue;
                        }

                        double dLenA = loop.RectMax.X - loop.RectMin.X;
                        double dWidthA = loop.RectMax.Y - loop.RectMin.Y;
                        double dLenB = loopOther.RectMax.X - loopOther.RectMin.X;
                        double dWidthB = loopOther.RectMax.Y - loopOther.RectMin.Y;
                        double dAreaA = dLenA * dWidthA;
                        double dAreaB = dLenB * dWidthB;
                        // Example: A 100000×70000 and B 59400×42000 partly overlap; with i = A
                        // nothing happens, and with i = B, B is removed. Of two equal loops, the
                        // earlier one is removed and the later one is kept.
                        if (dAreaA.Lessthan_Or_Equal(dAreaB))
                        {
                            lstLoop.RemoveAt(i);
                            // Steps back after removal and leaves the inner loop so that the next
                            // loop, shifted into slot i, is checked next.
                            i--;
                            break;
                        }
                    }
                }
            }
            lstSeparateLoops.AddRange(lstLoop);
            return true;
        }

        /// <summary>
        /// True when rectangle 1 lies inside rectangle 2, edges included, using the tolerant
        /// comparison extensions.
        /// </summary>
        private bool IsRectBeIncluded(Autodesk.Revit.DB.XYZ ptRect1Min, Autodesk.Revit.DB.XYZ ptRect1Max, Autodesk.Revit.DB.XYZ ptRect2Min, Autodesk.Revit.DB.XYZ ptRect2Max)
        {
            return ptRect1Min.X.Greaterthan_Or_Equal(ptRect2Min.X)
                && ptRect1Min.Y.Greaterthan_Or_Equal(ptRect2Min.Y)
                && ptRect1Max.X.Lessthan_Or_Equal(ptRect2Max.X)
                && ptRect1Max.Y.Lessthan_Or_Equal(ptRect2Max.Y);
        }

        private bool SearchLoopByLines(List<OdDbLine> lstLines, ref List<List<Curve>> loops)
        {
            List<Pole2D> lstPoles = new List<Pole2D>();
            int nAmount = 0;
            // Only the first 400 lines are passed to the loop search; the rest are ignored.
            const int nMaxLinesAmount = 400;
            foreach (var nl in lstLines)
            {
                if (nl.GetType() != typeof(OdDbLine))
                {
                    continue;
                }
                nAmount++;
                if (nAmount > nMaxLinesAmount)
                {
                    break;
                }
                OdDbLine dl = nl as OdDbLine;
                Teigha.Core.OdGePoint3d startp = dl.startPoint();
                Teigha.Core.OdGePoint3d endp = dl.endPoint();
                Autodesk.Revit.DB.XYZ start = new Autodesk.Revit.DB.XYZ(startp.x, startp.y, 0);
                Autodesk.Revit.DB.XYZ end = new Autodesk.Revit.DB.XYZ(endp.x, endp.y, 0);
                // Each line becomes a 2D pole with no Revit element behind it, so that the
                // structural loop searcher can join them.
                Pole2D pole = Pole2D.NewStructure2DPole(
                    ElementId.InvalidElementId,
                    start,
                    end,
                    0,
                    0);
                lstPoles.Add(pole);
            }
            StructureLoopSearcher structureLoopSearcher = new StructureLoopSearcher(m_cmdData);
            structureLoopSearcher.GetFullFloorEdgeLoops(lstPoles, out loops);

            // Returns false when no loop is found; empty loops are removed before returning true.
            if (loops.IsEmpty())
            {
                return false;
            }

            for (int i = 0; i < loops.Count; i++)
            {
                if (loops[i].IsEmpty())
                {
                    loops.RemoveAt(i);
                    i--;
                    continue;
                }
            }
            return true;
        }

    }

}
