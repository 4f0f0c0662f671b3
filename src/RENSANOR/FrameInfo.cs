/*
 * Plain data holder pairing a drawing name with a four-element point array, a curve list and a
 * base point.
 */
using System;
using System.Collections.Generic;
using Teigha.Core;
using Teigha.TD;

namespace RENSANOR
{
    public class FrameInfo
    {
        public string DrawingName { get; set; } = String.Empty;
        public OdGePoint3d[] Pt3d = new OdGePoint3d[4];
        public List<OdDbCurve> lstCurve = new List<OdDbCurve>();
        public OdGePoint3d ptBase = new OdGePoint3d();
    }
}
