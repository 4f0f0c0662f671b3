// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 数据库对象、对象 id、表记录、迭代器。
// 对象 id 是引用类型：数据库里的每个对象只有一个 id 实例（objectId() 总给它），不在数据库里的对象（例如 clone()）
// 每次给一个新的空 id；== 是引用比较，IsEqual 比较所指的对象。
using System;
using System.Collections.Generic;
using Teigha.Core;

namespace Teigha.TD
{
    public enum OpenMode
    {
        kForRead = 0,
        kForWrite = 1
    }

    public enum OrthographicView
    {
        kTopView = 1
    }

    public enum SaveType
    {
        kDwg = 0
    }

    public enum DwgVersion
    {
        kDHL_CURRENT = 5
    }

    public enum MeasurementValue
    {
        kMetric = 1
    }

    public class OdDbObjectId : IDisposable
    {
        internal readonly OdDbObject m_object;

        internal OdDbObjectId(OdDbObject obj)
        {
            m_object = obj;
        }

        // 每次返回新的空 id
        public static OdDbObjectId kNull
        {
            get { return new OdDbObjectId(null); }
        }

        // 所指对象（已删除或空 id 时为 null）；读、写方式打开的都是同一个对象
        public OdDbObject openObject(OpenMode mode = OpenMode.kForRead)
        {
            if (m_object == null || m_object.m_erased)
            {
                return null;
            }
            return m_object;
        }

        // 同 openObject，打不开时抛 OdError
        public OdDbObject safeOpenObject(OpenMode mode = OpenMode.kForRead)
        {
            if (m_object == null)
            {
                throw new OdError(OdResult.eNullObjectId, "null object id");
            }
            if (m_object.m_erased)
            {
                throw new OdError(OdResult.eWasErased, "object was erased");
            }
            return m_object;
        }

        public bool isNull()
        {
            return m_object == null;
        }

        public bool isValid()
        {
            return m_object != null && !m_object.m_erased;
        }

        public bool IsEqual(OdDbObjectId other)
        {
            return other != null && ReferenceEquals(m_object, other.m_object);
        }

        /// <summary>
        /// In this stub Dispose does nothing; the SDK's wrapper class releases its native object
        /// when disposed.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class OdDbObjectIdArray : List<OdDbObjectId>
    {
        public OdDbObjectIdArray()
        {
        }
    }

    public class OdDbObject : OdGiDrawable
    {
        internal OdDbDatabase m_db;
        internal OdDbObjectId m_id;
        internal bool m_erased;

        internal OdDbObject()
        {
        }

        public OdDbObjectId objectId()
        {
            return m_id ?? new OdDbObjectId(null);
        }

        public OdResult erase(bool erase = true)
        {
            m_erased = erase;
            return OdResult.eOk;
        }

        // 这个替身的对象没有扩展字典
        public OdDbObjectId extensionDictionary()
        {
            return new OdDbObjectId(null);
        }

        // 同一个类的深拷贝，不在任何数据库里（图层、文字样式、块仍指向原来的记录）
        public virtual OdRxObject clone()
        {
            OdDbObject copy = (OdDbObject)MemberwiseClone();
            copy.m_db = null;
            copy.m_id = null;
            copy.m_erased = false;
            copy.copyOwnData();
            return copy;
        }

        // 子类在这里复制自己可变的字段（点、列表）
        internal virtual void copyOwnData()
        {
        }
    }

    public class OdDbObjectIterator
    {
        private readonly List<OdDbEntity> m_items;
        private int m_index;

        internal OdDbObjectIterator(List<OdDbEntity> items)
        {
            m_items = new List<OdDbEntity>(items);
        }

        public void start()
        {
            m_index = 0;
        }

        public bool done()
        {
            return m_index >= m_items.Count;
        }

        public void step()
        {
            m_index++;
        }

        public OdDbEntity entity(OpenMode mode = OpenMode.kForRead, bool openErased = false)
        {
            if (done())
            {
                return null;
            }
            OdDbEntity e = m_items[m_index];
            if (e.m_erased && !openErased)
            {
                return null;
            }
            return e;
        }
    }

    // 块表记录：模型空间（名字 *Model_Space）或块定义
    public class OdDbBlockTableRecord : OdDbObject
    {
        internal string m_name;
        internal OdGePoint3d m_origin = new OdGePoint3d();
        internal List<OdDbEntity> m_entities = new List<OdDbEntity>();
        internal bool m_defined;

        internal OdDbBlockTableRecord(string name)
        {
            m_name = name;
        }

        public OdDbObjectIterator newIterator()
        {
            return new OdDbObjectIterator(m_entities);
        }

        // 全部（未删除）实体在块坐标下的范围
        public OdResult getGeomExtents(OdGeExtents3d ext)
        {
            OdGeExtents3d all = new OdGeExtents3d();
            foreach (OdDbEntity e in m_entities)
            {
                if (e.m_erased)
                {
                    continue;
                }
                OdGeExtents3d one = new OdGeExtents3d();
                if (e.getGeomExtents(one) == OdResult.eOk)
                {
                    all.addExt(one);
                }
            }
            if (!all.isValid())
            {
                return OdResult.eInvalidExtents;
            }
            ext.set(all);
            return OdResult.eOk;
        }

        internal void appendEntity(OdDbEntity e)
        {
            if (m_db != null)
            {
                m_db.addObject(e);
            }
            m_entities.Add(e);
        }

        internal List<OdDbEntity> liveEntities()
        {
            List<OdDbEntity> list = new List<OdDbEntity>();
            foreach (OdDbEntity e in m_entities)
            {
                if (!e.m_erased)
                {
                    list.Add(e);
                }
            }
            return list;
        }
    }

    public class OdDbLayerTableRecord : OdDbObject
    {
        internal string m_name;
        internal bool m_off;

        internal OdDbLayerTableRecord(string name)
        {
            m_name = name;
        }

        public void setIsOff(bool off)
        {
            m_off = off;
        }
    }

    public class OdDbTextStyleTableRecord : OdDbObject
    {
        internal string m_name;
        internal string m_font;

        internal OdDbTextStyleTableRecord(string name, string font)
        {
            m_name = name;
            m_font = font;
        }

        // 字体名；以 @ 开头的是竖排字体
        public void font(ref string typeface, out bool bold, out bool italic, out int charset, out int pitchAndFamily)
        {
            typeface = m_font;
            bold = false;
            italic = false;
            charset = 0;
            pitchAndFamily = 0;
        }
    }

    public class OdDbViewportTableRecord : OdDbObject
    {
        internal string m_name;

        internal OdDbViewportTableRecord(string name)
        {
            m_name = name;
        }
    }

    public class OdDbLinetypeTableRecord : OdDbObject
    {
        internal string m_name;

        internal OdDbLinetypeTableRecord(string name)
        {
            m_name = name;
        }
    }

    public class OdDbSymbolTableIterator
    {
        private readonly List<OdDbObject> m_records;
        private int m_index;

        internal OdDbSymbolTableIterator(IEnumerable<OdDbObject> records)
        {
            m_records = new List<OdDbObject>(records);
        }

        public void start()
        {
            m_index = 0;
        }

        public bool done()
        {
            return m_index >= m_records.Count;
        }

        public void step()
        {
            m_index++;
        }

        public OdDbObjectId getRecordId()
        {
            return done() ? new OdDbObjectId(null) : m_records[m_index].objectId();
        }
    }

    public class OdDbLinetypeTable : OdDbObject
    {
        internal List<OdDbLinetypeTableRecord> m_records = new List<OdDbLinetypeTableRecord>();

        internal OdDbLinetypeTable()
        {
        }

        public OdDbSymbolTableIterator newIterator()
        {
            List<OdDbObject> live = new List<OdDbObject>();
            foreach (OdDbLinetypeTableRecord r in m_records)
            {
                if (!r.m_erased)
                {
                    live.Add(r);
                }
            }
            return new OdDbSymbolTableIterator(live);
        }
    }

    // 字典总是空的（见 extensionDictionary）
    public class OdDbDictionaryIterator
    {
        public bool done()
        {
            return true;
        }

        public bool next()
        {
            return false;
        }

        public OdDbObject getObject()
        {
            return null;
        }
    }

    public class OdDbDictionary : OdDbObject
    {
        internal OdDbDictionary()
        {
        }

        public OdDbDictionaryIterator newIterator()
        {
            return new OdDbDictionaryIterator();
        }
    }

    public class OdDbProxyObject : OdDbObject
    {
        internal OdDbProxyObject()
        {
        }
    }
}
