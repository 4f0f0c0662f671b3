// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
//
// 图纸文件格式（本替身自己的格式，不是 DWG）
// ------------------------------------------
// 一个图纸是 UTF-8 文本文件，一行一条记录；字段之间用空格或制表符分开；数字用小数点 '.'；
// 长度是图纸单位（毫米），角度是度（逆时针）。空行和以 '#' 开头的行不算。
// 名字（图层、文字样式、块）里不能有空白。
//
//   INSBASE x y                                     图纸基点（缺省 0 0）
//   STYLE   name font                               文字样式；font 以 '@' 开头的是竖排字体（总有 Standard，字体 txt）
//   LAYER   name on|off                             图层（总有 "0"；实体用到而没有写出的图层自动建立，打开）
//   BLOCK   name x y                                块定义开始，(x, y) 是基点；到 ENDBLOCK 为止的实体记录属于这个块，
//   ENDBLOCK                                        其余的实体记录属于模型空间
//   LINE    layer x1 y1 x2 y2                       直线
//   PLINE   layer closed|open n x1 y1 b1 ... xn yn bn
//                                                   多段线：n 个顶点，每个顶点后跟从它开始那一段的凸度
//                                                   （0 直线段；tan(圆心角/4)，正为逆时针）
//   TEXT    layer x y height rotation style string  单行文字；(x, y) 是基线左端；本行余下的部分是文字内容
//   MTEXT   layer x y height width rotation style string
//                                                   多行文字；(x, y) 是左上角，width 是参考宽度；内容里 "\P" 换行
//   INSERT  layer block x y xscale yscale rotation  块引用；块的基点放在 (x, y)，先缩放再旋转
//
// 文字的大小由本替身推出：单行文字高 height、宽 height × 字符数；多行文字每行同样，行距 1.5 × height，
// actualHeight = height × (1 + 1.5 × (行数 − 1))，actualWidth 是最长一行的宽。
// 读不到的文件、不认识的记录、缺字段、引用了没有定义的块或文字样式：readFile 抛 OdError。
// writeFile 按同样的格式写出（先样式、图层、块定义，后模型空间）。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Teigha.Core;

namespace Teigha.TD
{
    public class OdDbDatabase : OdRxObject
    {
        internal OdDbBlockTableRecord m_modelSpace;
        internal readonly List<OdDbBlockTableRecord> m_blocks = new List<OdDbBlockTableRecord>();
        internal readonly List<OdDbTextStyleTableRecord> m_styles = new List<OdDbTextStyleTableRecord>();
        internal readonly List<OdDbLayerTableRecord> m_layers = new List<OdDbLayerTableRecord>();
        internal OdDbLinetypeTable m_linetypeTable;
        internal OdDbViewportTableRecord m_activeViewport;
        internal OdGePoint3d m_insBase = new OdGePoint3d();
        internal bool m_tileMode = true;
        internal bool m_lwDisplay;
        internal OrthographicView m_ucs = OrthographicView.kTopView;
        internal DwgVersion m_version = DwgVersion.kDHL_CURRENT;

        internal OdDbDatabase()
        {
            m_modelSpace = new OdDbBlockTableRecord("*Model_Space");
            m_modelSpace.m_defined = true;
            addObject(m_modelSpace);
            m_activeViewport = new OdDbViewportTableRecord("*Active");
            addObject(m_activeViewport);
            m_linetypeTable = new OdDbLinetypeTable();
            addObject(m_linetypeTable);
            foreach (string name in new string[] { "ByBlock", "ByLayer", "Continuous" })
            {
                OdDbLinetypeTableRecord record = new OdDbLinetypeTableRecord(name);
                addObject(record);
                m_linetypeTable.m_records.Add(record);
            }
            layer("0");
            OdDbTextStyleTableRecord standard = new OdDbTextStyleTableRecord("Standard", "txt");
            addObject(standard);
            m_styles.Add(standard);
        }

        internal void addObject(OdDbObject obj)
        {
            obj.m_db = this;
            obj.m_id = new OdDbObjectId(obj);
        }

        // 按名字找图层，没有就建一个
        internal OdDbLayerTableRecord layer(string name)
        {
            foreach (OdDbLayerTableRecord l in m_layers)
            {
                if (l.m_name == name)
                {
                    return l;
                }
            }
            OdDbLayerTableRecord created = new OdDbLayerTableRecord(name);
            addObject(created);
            m_layers.Add(created);
            return created;
        }

        internal OdDbTextStyleTableRecord style(string name)
        {
            foreach (OdDbTextStyleTableRecord s in m_styles)
            {
                if (s.m_name == name)
                {
                    return s;
                }
            }
            return null;
        }

        // 按名字找块定义，没有就建一个（尚未定义）
        internal OdDbBlockTableRecord block(string name)
        {
            foreach (OdDbBlockTableRecord b in m_blocks)
            {
                if (b.m_name == name)
                {
                    return b;
                }
            }
            OdDbBlockTableRecord created = new OdDbBlockTableRecord(name);
            addObject(created);
            m_blocks.Add(created);
            return created;
        }

        public void setCurrentUCS(OrthographicView view)
        {
            m_ucs = view;
        }

        public OdDbObjectId activeViewportId()
        {
            return m_activeViewport.objectId();
        }

        public OdDbObjectId getModelSpaceId()
        {
            return m_modelSpace.objectId();
        }

        public OdDbObjectId getLinetypeTableId()
        {
            return m_linetypeTable.objectId();
        }

        public OdGePoint3d getINSBASE()
        {
            return new OdGePoint3d(m_insBase);
        }

        /// <summary>
        /// Here this always gives kDHL_CURRENT, because m_version is only ever set to that value or
        /// copied from another database that holds it. The SDK instead reports the version of the
        /// DWG file that the database was read from.
        /// </summary>
        public DwgVersion originalFileVersion()
        {
            return m_version;
        }

        public void setLWDISPLAY(bool on)
        {
            m_lwDisplay = on;
        }

        public void setTILEMODE(bool on)
        {
            m_tileMode = on;
        }

        public bool getTILEMODE()
        {
            return m_tileMode;
        }

        // 新数据库：给定实体的副本（坐标不变），连同它们用到的块定义（含嵌套的）、文字样式、图层；基点为 basePoint
        public OdDbDatabase wblock(OdDbObjectIdArray outObjIds, OdGePoint3d basePoint)
        {
            OdDbDatabase target = new OdDbDatabase();
            target.m_insBase = new OdGePoint3d(basePoint);
            target.m_version = m_version;
            Dictionary<OdDbBlockTableRecord, OdDbBlockTableRecord> blockMap = new Dictionary<OdDbBlockTableRecord, OdDbBlockTableRecord>();
            foreach (OdDbObjectId id in outObjIds)
            {
                OdDbEntity entity = id == null ? null : id.openObject() as OdDbEntity;
                if (entity == null)
                {
                    continue;
                }
                target.m_modelSpace.appendEntity(target.copyEntity(entity, blockMap));
            }
            return target;
        }

        // 复制一个实体到本数据库（图层、样式、块按名字对应）
        private OdDbEntity copyEntity(OdDbEntity source, Dictionary<OdDbBlockTableRecord, OdDbBlockTableRecord> blockMap)
        {
            OdDbEntity copy = (OdDbEntity)source.clone();
            copy.m_highlighted = false;
            OdDbLayerTableRecord sourceLayer = source.m_layer;
            copy.m_layer = layer(sourceLayer != null ? sourceLayer.m_name : "0");
            if (sourceLayer != null)
            {
                copy.m_layer.m_off = sourceLayer.m_off;
            }
            OdDbText text = copy as OdDbText;
            if (text != null)
            {
                text.m_style = copyStyle(text.m_style);
            }
            OdDbMText mtext = copy as OdDbMText;
            if (mtext != null)
            {
                mtext.m_style = copyStyle(mtext.m_style);
            }
            OdDbBlockReference reference = copy as OdDbBlockReference;
            if (reference != null && reference.m_block != null)
            {
                reference.m_block = copyBlock(reference.m_block, blockMap);
            }
            return copy;
        }

        private OdDbTextStyleTableRecord copyStyle(OdDbTextStyleTableRecord source)
        {
            if (source == null)
            {
                return style("Standard");
            }
            OdDbTextStyleTableRecord existing = style(source.m_name);
            if (existing != null)
            {
                existing.m_font = source.m_font;
                return existing;
            }
            OdDbTextStyleTableRecord created = new OdDbTextStyleTableRecord(source.m_name, source.m_font);
            addObject(created);
            m_styles.Add(created);
            return created;
        }

        private OdDbBlockTableRecord copyBlock(OdDbBlockTableRecord source, Dictionary<OdDbBlockTableRecord, OdDbBlockTableRecord> blockMap)
        {
            OdDbBlockTableRecord copy;
            if (blockMap.TryGetValue(source, out copy))
            {
                return copy;
            }
            copy = block(source.m_name);
            blockMap[source] = copy;
            copy.m_origin = new OdGePoint3d(source.m_origin);
            copy.m_defined = true;
            foreach (OdDbEntity e in source.liveEntities())
            {
                copy.appendEntity(copyEntity(e, blockMap));
            }
            return copy;
        }

        /// <summary>
        /// The type, version and saveThumbnailImage arguments are ignored, and the output is always
        /// the plain text format described above. The SDK's writeFile writes a DWG file in the
        /// requested version, with a thumbnail when one is asked for.
        /// </summary>
        public OdResult writeFile(string fileName, SaveType type, DwgVersion version, bool saveThumbnailImage = false)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("# drawing in the plain text format of the Teigha stand-in (described at the top of stubs/Teigha/TD/Database.cs)\n");
            sb.Append("INSBASE ").Append(num(m_insBase.x)).Append(' ').Append(num(m_insBase.y)).Append('\n');
            foreach (OdDbTextStyleTableRecord s in m_styles)
            {
                if (!s.m_erased)
                {
                    sb.Append("STYLE ").Append(s.m_name).Append(' ').Append(s.m_font).Append('\n');
                }
            }
            foreach (OdDbLayerTableRecord l in m_layers)
            {
                if (!l.m_erased)
                {
                    sb.Append("LAYER ").Append(l.m_name).Append(l.m_off ? " off" : " on").Append('\n');
                }
            }
            foreach (OdDbBlockTableRecord b in m_blocks)
            {
                if (b.m_erased)
                {
                    continue;
                }
                sb.Append("BLOCK ").Append(b.m_name).Append(' ').Append(num(b.m_origin.x)).Append(' ').Append(num(b.m_origin.y)).Append('\n');
                foreach (OdDbEntity e in b.liveEntities())
                {
                    writeEntity(sb, e);
                }
                sb.Append("ENDBLOCK\n");
            }
            foreach (OdDbEntity e in m_modelSpace.liveEntities())
            {
                writeEntity(sb, e);
            }
            try
            {
                File.WriteAllText(fileName, sb.ToString(), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                throw new OdError(OdResult.eCantOpenFile, "cannot write " + fileName + ": " + ex.Message);
            }
            return OdResult.eOk;
        }

        private static string num(double d)
        {
            return Math.Round(d, 9).ToString("R", CultureInfo.InvariantCulture);
        }

        private static string deg(double radians)
        {
            return num(radians * 180 / Math.PI);
        }

        private static void writeEntity(StringBuilder sb, OdDbEntity e)
        {
            string layerName = e.layer();
            if (e is OdDbLine)
            {
                OdDbLine l = (OdDbLine)e;
                sb.Append("LINE ").Append(layerName).Append(' ')
                    .Append(num(l.m_start.x)).Append(' ').Append(num(l.m_start.y)).Append(' ')
                    .Append(num(l.m_end.x)).Append(' ').Append(num(l.m_end.y)).Append('\n');
            }
            else if (e is OdDbPolyline)
            {
                OdDbPolyline p = (OdDbPolyline)e;
                sb.Append("PLINE ").Append(layerName).Append(p.m_closed ? " closed " : " open ").Append(p.m_points.Count);
                for (int i = 0; i < p.m_points.Count; i++)
                {
                    sb.Append(' ').Append(num(p.m_points[i].x)).Append(' ').Append(num(p.m_points[i].y)).Append(' ').Append(num(p.m_bulges[i]));
                }
                sb.Append('\n');
            }
            else if (e is OdDbText)
            {
                OdDbText t = (OdDbText)e;
                sb.Append("TEXT ").Append(layerName).Append(' ')
                    .Append(num(t.m_position.x)).Append(' ').Append(num(t.m_position.y)).Append(' ')
                    .Append(num(t.m_height)).Append(' ').Append(deg(t.m_rotation)).Append(' ')
                    .Append(t.m_style != null ? t.m_style.m_name : "Standard").Append(' ').Append(t.m_string).Append('\n');
            }
            else if (e is OdDbMText)
            {
                OdDbMText t = (OdDbMText)e;
                sb.Append("MTEXT ").Append(layerName).Append(' ')
                    .Append(num(t.m_location.x)).Append(' ').Append(num(t.m_location.y)).Append(' ')
                    .Append(num(t.m_height)).Append(' ').Append(num(t.m_width)).Append(' ').Append(deg(t.m_rotation)).Append(' ')
                    .Append(t.m_style != null ? t.m_style.m_name : "Standard").Append(' ').Append(t.m_contents).Append('\n');
            }
            else if (e is OdDbBlockReference)
            {
                OdDbBlockReference r = (OdDbBlockReference)e;
                if (r.m_block == null)
                {
                    return;
                }
                sb.Append("INSERT ").Append(layerName).Append(' ').Append(r.m_block.m_name).Append(' ')
                    .Append(num(r.m_position.x)).Append(' ').Append(num(r.m_position.y)).Append(' ')
                    .Append(num(r.m_scaleX)).Append(' ').Append(num(r.m_scaleY)).Append(' ').Append(deg(r.m_rotation)).Append('\n');
            }
        }

        // 读上面说明的格式
        internal static OdDbDatabase read(string fileName)
        {
            string[] lines;
            try
            {
                lines = File.ReadAllLines(fileName, new UTF8Encoding(false, true));
            }
            catch (Exception ex)
            {
                throw new OdError(OdResult.eCantOpenFile, "cannot read " + fileName + ": " + ex.Message);
            }
            OdDbDatabase db = new OdDbDatabase();
            OdDbBlockTableRecord owner = db.m_modelSpace;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                try
                {
                    owner = db.readRecord(line, owner);
                }
                catch (OdError)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new OdError(OdResult.eBadDwgHeader, fileName + " line " + (i + 1) + ": " + ex.Message);
                }
            }
            if (owner != db.m_modelSpace)
            {
                throw new OdError(OdResult.eBadDwgHeader, fileName + ": BLOCK " + owner.m_name + " has no ENDBLOCK");
            }
            foreach (OdDbBlockTableRecord b in db.m_blocks)
            {
                if (!b.m_defined)
                {
                    throw new OdError(OdResult.eBadDwgHeader, fileName + ": block " + b.m_name + " is used but not defined");
                }
            }
            return db;
        }

        // 一条记录；返回此后实体记录的归属（模型空间或正在定义的块）
        private OdDbBlockTableRecord readRecord(string line, OdDbBlockTableRecord owner)
        {
            string[] f = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string kind = f[0].ToUpperInvariant();
            switch (kind)
            {
                case "INSBASE":
                    need(f, 3);
                    m_insBase = new OdGePoint3d(number(f[1]), number(f[2]), 0);
                    return owner;
                case "STYLE":
                {
                    need(f, 3);
                    OdDbTextStyleTableRecord s = style(f[1]);
                    if (s == null)
                    {
                        s = new OdDbTextStyleTableRecord(f[1], f[2]);
                        addObject(s);
                        m_styles.Add(s);
                    }
                    s.m_font = f[2];
                    return owner;
                }
                case "LAYER":
                    need(f, 3);
                    layer(f[1]).m_off = f[2].ToLowerInvariant() == "off";
                    return owner;
                case "BLOCK":
                {
                    need(f, 4);
                    if (owner != m_modelSpace)
                    {
                        throw new FormatException("BLOCK inside BLOCK " + owner.m_name);
                    }
                    OdDbBlockTableRecord b = block(f[1]);
                    if (b.m_defined)
                    {
                        throw new FormatException("block " + f[1] + " defined twice");
                    }
                    b.m_defined = true;
                    b.m_origin = new OdGePoint3d(number(f[2]), number(f[3]), 0);
                    return b;
                }
                case "ENDBLOCK":
                    if (owner == m_modelSpace)
                    {
                        throw new FormatException("ENDBLOCK without BLOCK");
                    }
                    return m_modelSpace;
                case "LINE":
                {
                    need(f, 6);
                    OdDbLine l = new OdDbLine();
                    l.m_layer = layer(f[1]);
                    l.m_start = new OdGePoint3d(number(f[2]), number(f[3]), 0);
                    l.m_end = new OdGePoint3d(number(f[4]), number(f[5]), 0);
                    owner.appendEntity(l);
                    return owner;
                }
                case "PLINE":
                {
                    need(f, 4);
                    OdDbPolyline p = new OdDbPolyline();
                    p.m_layer = layer(f[1]);
                    string closed = f[2].ToLowerInvariant();
                    if (closed != "closed" && closed != "open")
                    {
                        throw new FormatException("PLINE needs closed or open");
                    }
                    p.m_closed = closed == "closed";
                    int n = int.Parse(f[3], CultureInfo.InvariantCulture);
                    need(f, 4 + 3 * n);
                    if (f.Length != 4 + 3 * n)
                    {
                        throw new FormatException("PLINE has " + (f.Length - 4) + " numbers for " + n + " vertices");
                    }
                    for (int k = 0; k < n; k++)
                    {
                        p.m_points.Add(new OdGePoint3d(number(f[4 + 3 * k]), number(f[5 + 3 * k]), 0));
                        p.m_bulges.Add(number(f[6 + 3 * k]));
                    }
                    owner.appendEntity(p);
                    return owner;
                }
                case "TEXT":
                {
                    string[] t = splitWithRest(line, 7);
                    OdDbText text = new OdDbText();
                    text.m_layer = layer(t[1]);
                    text.m_position = new OdGePoint3d(number(t[2]), number(t[3]), 0);
                    text.m_height = number(t[4]);
                    text.m_rotation = number(t[5]) * Math.PI / 180;
                    text.m_style = knownStyle(t[6]);
                    text.m_string = t[7];
                    owner.appendEntity(text);
                    return owner;
                }
                case "MTEXT":
                {
                    string[] t = splitWithRest(line, 8);
                    OdDbMText text = new OdDbMText();
                    text.m_layer = layer(t[1]);
                    text.m_location = new OdGePoint3d(number(t[2]), number(t[3]), 0);
                    text.m_height = number(t[4]);
                    text.m_width = number(t[5]);
                    text.m_rotation = number(t[6]) * Math.PI / 180;
                    text.m_style = knownStyle(t[7]);
                    text.m_contents = t[8];
                    owner.appendEntity(text);
                    return owner;
                }
                case "INSERT":
                {
                    need(f, 8);
                    OdDbBlockReference r = new OdDbBlockReference();
                    r.m_layer = layer(f[1]);
                    r.m_block = block(f[2]);
                    r.m_position = new OdGePoint3d(number(f[3]), number(f[4]), 0);
                    r.m_scaleX = number(f[5]);
                    r.m_scaleY = number(f[6]);
                    r.m_rotation = number(f[7]) * Math.PI / 180;
                    owner.appendEntity(r);
                    return owner;
                }
                default:
                    throw new FormatException("unknown record " + f[0]);
            }
        }

        private OdDbTextStyleTableRecord knownStyle(string name)
        {
            OdDbTextStyleTableRecord s = style(name);
            if (s == null)
            {
                throw new FormatException("text style " + name + " is not defined");
            }
            return s;
        }

        private static void need(string[] fields, int count)
        {
            if (fields.Length < count)
            {
                throw new FormatException(fields[0] + " needs " + (count - 1) + " fields");
            }
        }

        private static double number(string s)
        {
            return double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        // 前 count 个字段，再加上本行余下的部分（可以含空格，可以为空）
        private static string[] splitWithRest(string line, int count)
        {
            string[] result = new string[count + 1];
            int pos = 0;
            for (int i = 0; i < count; i++)
            {
                while (pos < line.Length && (line[pos] == ' ' || line[pos] == '\t'))
                {
                    pos++;
                }
                int start = pos;
                while (pos < line.Length && line[pos] != ' ' && line[pos] != '\t')
                {
                    pos++;
                }
                if (start == pos)
                {
                    throw new FormatException(line.Split(' ')[0] + " needs " + count + " fields before the text");
                }
                result[i] = line.Substring(start, pos - start);
            }
            if (pos < line.Length)
            {
                pos++;
            }
            result[count] = line.Substring(pos);
            return result;
        }
    }
}
