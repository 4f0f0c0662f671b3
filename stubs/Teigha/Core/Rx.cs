// Stand-in for the ODA Teigha .NET SDK written for this project: plain code written from its callers, not a DWG reader.
// 运行时基础类型：对象、错误、字典、模块、服务、内存管理、颜色与调色板。
using System;
using System.Collections.Generic;

namespace Teigha.Core
{
    public enum OdResult
    {
        eOk = 0,
        eNotApplicable,
        eInvalidInput,
        eInvalidExtents,
        eNullObjectId,
        eWasErased,
        eCantOpenFile,
        eBadDwgHeader,
        eInvalidIndex
    }

    // 异常类型；静态 eOk 与 getGeomExtents 等方法的返回值比较（调用方写 OdError.eOk）
    public class OdError : Exception
    {
        public const OdResult eOk = OdResult.eOk;

        /// <summary>
        /// The result code is not kept, so the exception carries only the message. Teigha's OdError
        /// keeps its code for callers to read.
        /// </summary>
        public OdError(OdResult code, string message)
            : base(message)
        {
        }
    }

    public class OdEdException : Exception
    {
    }

    public class OdRxObject : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    // 可绘制对象的基类（OdDbObject 由它派生；OdGsView.add / erase 的参数类型）
    public class OdGiDrawable : OdRxObject
    {
    }

    public class OdRxObjectPtrArray : List<OdRxObject>
    {
        public OdRxObjectPtrArray()
        {
        }
    }

    public class OdRxVariantValue : OdRxObject
    {
        internal readonly object m_value;

        public OdRxVariantValue(int value)
        {
            m_value = value;
        }

        public OdRxVariantValue(bool value)
        {
            m_value = value;
        }
    }

    // 设备属性字典：只有创建时给定的键（图形设备只提供 "WindowHWND"）
    public class OdRxDictionary : OdRxObject
    {
        internal readonly Dictionary<string, OdRxObject> m_items = new Dictionary<string, OdRxObject>();

        internal OdRxDictionary(params string[] keys)
        {
            foreach (string key in keys)
            {
                m_items[key] = null;
            }
        }

        public bool has(string key)
        {
            return m_items.ContainsKey(key);
        }

        // 只接受已有的键；返回原值
        public OdRxObject putAt(string key, OdRxObject value)
        {
            if (!m_items.ContainsKey(key))
            {
                return null;
            }
            OdRxObject old = m_items[key];
            m_items[key] = value;
            return old;
        }

        internal OdRxObject getAt(string key)
        {
            OdRxObject value;
            m_items.TryGetValue(key, out value);
            return value;
        }
    }

    public class OdRxModule : OdRxObject
    {
    }

    public class OdRxDynamicLinker : OdRxObject
    {
        // 无论名字是什么都给出一个图形模块
        public OdRxModule loadModule(string moduleName, bool silent)
        {
            return new OdGsModule();
        }
    }

    public static class Globals
    {
        private static readonly OdRxDynamicLinker s_linker = new OdRxDynamicLinker();

        public static OdRxDynamicLinker odrxDynamicLinker()
        {
            return s_linker;
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// This does nothing here. In Teigha it shuts down the runtime that odInitialize set up.
        /// </summary>
        public static void odUninit()
        {
        }
    }

    public class OdExSystemServices : IDisposable
    {
        public OdExSystemServices()
        {
        }

        public void Dispose()
        {
        }
    }

    public class MemoryTransaction
    {
    }

    public class MemoryManager
    {
        private static readonly MemoryManager s_manager = new MemoryManager();
        private readonly List<MemoryTransaction> m_transactions = new List<MemoryTransaction>();

        public static MemoryManager GetMemoryManager()
        {
            return s_manager;
        }

        public MemoryTransaction StartTransaction()
        {
            MemoryTransaction t = new MemoryTransaction();
            m_transactions.Add(t);
            return t;
        }

        /// <summary>
        /// This only drops the record, and no object is disposed here. In Teigha, stopping a
        /// transaction disposes the wrappers created while it was running.
        /// </summary>
        public void StopTransaction(MemoryTransaction t)
        {
            m_transactions.Remove(t);
        }

        public void StopAll()
        {
            m_transactions.Clear();
        }
    }

    public enum LineWeight
    {
        kLnWtByLayer = -1,
        kLnWt030 = 30
    }

    public class OdDbVisualSelection
    {
        public enum Mode
        {
            kWPoly,
            kCPoly
        }
    }

    // 颜色：给 RGB，colorIndex() 给出调色板里最接近的颜色号（255,0,0 → 1 红）
    public class OdCmEntityColor
    {
        internal readonly byte m_red;
        internal readonly byte m_green;
        internal readonly byte m_blue;

        public OdCmEntityColor(byte red, byte green, byte blue)
        {
            m_red = red;
            m_green = green;
            m_blue = blue;
        }

        public short colorIndex()
        {
            uint[] palette = AllPalettes.getLightPalette();
            int best = 1;
            long bestDist = long.MaxValue;
            for (int i = 1; i < 256; i++)
            {
                long dr = (long)(palette[i] & 0xFF) - m_red;
                long dg = (long)((palette[i] >> 8) & 0xFF) - m_green;
                long db = (long)((palette[i] >> 16) & 0xFF) - m_blue;
                long d = dr * dr + dg * dg + db * db;
                if (d < bestDist)
                {
                    bestDist = d;
                    best = i;
                }
            }
            return (short)best;
        }
    }

    // AutoCAD 颜色号调色板，颜色按 0x00BBGGRR 存放；浅色背景用，7 号为黑色
    public static class AllPalettes
    {
        internal static uint rgb(int r, int g, int b)
        {
            return (uint)(r | (g << 8) | (b << 16));
        }

        public static uint[] getLightPalette()
        {
            uint[] p = new uint[256];
            p[0] = rgb(0, 0, 0);
            p[1] = rgb(255, 0, 0);
            p[2] = rgb(255, 255, 0);
            p[3] = rgb(0, 255, 0);
            p[4] = rgb(0, 255, 255);
            p[5] = rgb(0, 0, 255);
            p[6] = rgb(255, 0, 255);
            p[7] = rgb(0, 0, 0);
            p[8] = rgb(128, 128, 128);
            p[9] = rgb(192, 192, 192);
            // 10..249：每 10 个一个色相（每 15 度），亮度 5 级，每级饱和与半饱和两种
            double[] values = { 1.0, 0.8, 0.6, 0.5, 0.3 };
            for (int i = 10; i < 250; i++)
            {
                double hue = ((i - 10) / 10) * 15.0;
                int k = (i - 10) % 10;
                double v = values[k / 2];
                double s = (k % 2 == 0) ? 1.0 : 0.5;
                p[i] = fromHsv(hue, s, v);
            }
            int[] grays = { 51, 91, 132, 173, 214, 255 };
            for (int i = 0; i < 6; i++)
            {
                p[250 + i] = rgb(grays[i], grays[i], grays[i]);
            }
            return p;
        }

        private static uint fromHsv(double hue, double s, double v)
        {
            double c = v * s;
            double hp = hue / 60.0;
            double x = c * (1 - Math.Abs(hp % 2 - 1));
            double r = 0, g = 0, b = 0;
            if (hp < 1)
            {
                r = c;
                g = x;
            }
            else if (hp < 2)
            {
                r = x;
                g = c;
            }
            else if (hp < 3)
            {
                g = c;
                b = x;
            }
            else if (hp < 4)
            {
                g = x;
                b = c;
            }
            else if (hp < 5)
            {
                r = x;
                b = c;
            }
            else
            {
                r = c;
                b = x;
            }
            double m = v - c;
            return rgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
        }
    }
}
