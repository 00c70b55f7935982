/*
 * Holds per-printer page settings (paper widths, media size, margins, orientation, coordinate
 * swap) as overridable properties, and exposes a template path through an overridable hook method.
 */
using System.Collections.Generic;
using System.Printing;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using DataTypes;
using MVVM.Interfaces;
using SATOEngine;
using DataTypes.Enums;
using Helpers;
using QRCoder;
using Spire.Barcode;

namespace MVVM.Print
{
  internal partial class PATRaport2 : PrintMain, IPrintRaport
  {
  }

  public class PrinterCoreSetting
  {
    public virtual List<int> AvaiablePaperWidth { get; set; }
    public virtual PageMediaSizeName PaperType { get; set; }
    public virtual Size GetPaperSize { get; set; }
    public virtual Thickness GetRequiredMargin { get; set; }
    public virtual bool RequireCoordinatesSwap { get; set; }
    public virtual PageOrientation DocumentOrientation { get; set; }

    protected virtual string GetTemplatePath() { return string.Empty; }
    /// <summary>
    /// Read-only; each read calls GetTemplatePath, so a derived class supplies its own path by
    /// overriding that method.
    /// </summary>
    public string TemplatePath { get { return GetTemplatePath(); } }
  }
}
