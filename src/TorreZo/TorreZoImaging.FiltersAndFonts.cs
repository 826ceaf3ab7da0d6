/*
 * Exposes a set of image effects and a few font settings as methods of the partial imaging class.
 * Each effect method checks the image ID, refreshes the shared bounds field through UpdateBounds,
 * then makes one call to the filter engine. That call names one filter and one numeric parameter,
 * and the resulting status is stored in lastStatus before it is returned. Filters that take a
 * color get it packed into one integer by the Visual Basic RGB function, then widened to double.
 * The font members either store and read the unitMode field or count the font families that
 * System.Drawing reports.
 */
using System.Drawing;
using App.Rendering;
using TorreZo;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace TorreZo
{
	// Imaging
	public partial class TorreZoImaging : TorreZoImaging._TorreZoImaging
	{
		#region "Effects"

    /// <summary>
    /// Every effect method follows the same pattern. ImageID 0 is rejected with GenericError, and
    /// any other ID is handed to UpdateBounds and then to the filter engine. The status is stored in
    /// lastStatus as well as returned.
    /// </summary>
    public TorreZoStatus FxNegative(int ImageID)
    {
        // The matrix and extra arguments are passed by reference but start as defaults, and no
        // effect method reads them after the call. Because each call gets fresh locals, whatever
        // one filter writes into them cannot feed the next call.
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            // UpdateBounds runs before the filter on every nonzero ID and is skipped for ID 0.
            this.UpdateBounds(ImageID);
            // Most effect methods differ only in the filter identifier and the third argument. The
            // trailing 0f, 0.5f, 1f and three zero doubles are identical in every call in this
            // file. Because bounds is passed by ref to the shared field, any change the engine
            // writes to it stays in that field after the call.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fNEGATIVE, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        // Returning the field instead of a local means the return value and lastStatus always hold
        // the same status when the method ends, on both the error path and the filter path.
        return this.lastStatus;
    }

    public TorreZoStatus FxFire(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Apart from the filter identifier, FxFire passes exactly the same arguments as
            // FxNegative, including 0.0 as the filter parameter.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fFIRE, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxRedEyesCorrection(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // No eye positions or other coordinates are passed beyond the shared bounds. This call
            // therefore carries the same arguments as FxNegative except for the filter identifier.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fRedEyesCorrection, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxSoften(int ImageID, int SoftenValue)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // SoftenValue is clamped to 1..100, so zero or negative values give the lightest
            // softening and anything above 100 gives the strongest. Clamping happens after UpdateBounds, so
            // out-of-range values never cause an error.
            if (SoftenValue < 1)
            {
                SoftenValue = 1;
            }
            if (SoftenValue > 100)
            {
                SoftenValue = 100;
            }
            // The clamped strength goes in as the filter parameter. For example, SoftenValue 250
            // becomes 100 and is passed as 100.0, and SoftenValue -3 becomes 1 and is passed as
            // 1.0.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fSOFTEN, ImageID, (double)SoftenValue, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxDespeckle(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Despeckle passes 0.0 as its parameter. It differs from FxDespeckleMore only in the
            // filter identifier, fDESPECKLE against fDESPECKLEMORE.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fDESPECKLE, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxDespeckleMore(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fDESPECKLEMORE, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEmboss(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // RGB packs red + green*256 + blue*65536. Here RGB(0, 120, 120) gives 0 + 30720 +
            // 7864320 = 7895040, which is the fixed color passed when no BackColor is supplied.
            // The parameterless EmbossMore, Engrave and EngraveMore overloads pass this same
            // value.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fEMBOSS, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0, 120, 120), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEmboss(int ImageID, Color BackColor)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Only the R, G and B bytes of BackColor are packed, so its alpha channel is dropped.
            // Since each component is a byte, RGB always receives values in 0..255. For example, a
            // white BackColor gives 255 + 255*256 + 255*65536 = 16777215.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fEMBOSS, ImageID, (double)Microsoft.VisualBasic.Information.RGB(BackColor.R, BackColor.G, BackColor.B), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEmbossMore(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Uses the same fixed 7895040 color as the parameterless FxEmboss; only the filter
            // identifier fEMBOSSMORE differs.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fEMBOSSMORE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0, 120, 120), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEmbossMore(int ImageID, Color BackColor)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Packs BackColor the same way as FxEmboss(int, Color), so alpha is dropped here too,
            // and sends it to fEMBOSSMORE.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fEMBOSSMORE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(BackColor.R, BackColor.G, BackColor.B), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEngrave(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Engrave takes the same default color as the emboss overloads, packed to 7895040,
            // when the caller gives none.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fENGRAVE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0, 120, 120), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEngrave(int ImageID, Color BackColor)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // The caller's BackColor replaces the fixed default. The packing is identical to the
            // emboss overloads, so two colors that differ only in alpha give the same call.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fENGRAVE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(BackColor.R, BackColor.G, BackColor.B), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEngraveMore(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Same fixed default color as FxEngrave, sent to fENGRAVEMORE instead.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fENGRAVEMORE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0, 120, 120), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEngraveMore(int ImageID, Color BackColor)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Same BackColor packing as the other color overloads, sent to fENGRAVEMORE.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fENGRAVEMORE, ImageID, (double)Microsoft.VisualBasic.Information.RGB(BackColor.R, BackColor.G, BackColor.B), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxEdgeEnhance(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Edge enhancement passes a parameter of 1.0, unlike the 0.0 passed by most of the
            // parameterless effects here.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fEDGE, ImageID, 1.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxConnectedContour(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // The connected contour filter gets 0.0 as its parameter. It is a different filter
            // identifier from the one FxContour uses.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fCONNECTION, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxAddNoise(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Noise always passes a fixed 50.0, and no overload in this file lets a caller choose
            // a different amount.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fADDNOISE, ImageID, 50.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxContour(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // RGB(0xff, 0xff, 0xff) packs to 16777215, the largest value RGB can return. It is the
            // only color FxContour ever passes, since no overload takes a BackColor.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fCONTOUR, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0xff, 0xff, 0xff), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxRelief(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Relief passes 0.0 and no color, unlike the emboss and engrave methods, which pass a
            // packed color.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fRELIEF, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxErode(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Erode passes 0.0 and otherwise matches the common argument list.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fERODE, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxSharpen(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // FxSharpen and FxSharpenMore call the same fSHARPEN identifier and differ only in
            // this parameter: 2.0 here against 0.0 in FxSharpenMore.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fSHARPEN, ImageID, 2.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxSharpenMore(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Passing 0.0 instead of 2.0 to the same fSHARPEN filter is the only thing that
            // separates this method from FxSharpen.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fSHARPEN, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxDiffuse(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // FxDiffuse passes 6.0 and FxDiffuseMore passes 12.0 to the same fDIFFUSE filter, so
            // the second variant doubles the parameter.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fDIFFUSE, ImageID, 6.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxDiffuseMore(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Same fDIFFUSE filter as FxDiffuse, with the parameter doubled from 6.0 to 12.0.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fDIFFUSE, ImageID, 12.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxSmooth(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Smooth passes 0.0 and is a separate filter identifier from fSOFTEN, so it has no
            // strength setting.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fSMOOTH, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxAqua(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Aqua passes 0.0 with the common argument list.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fAQUA, ImageID, 0.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxPixelize(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Pixelize passes a fixed 3.0, and no overload lets a caller change it.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fPIXELIZE, ImageID, 3.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxGrayscale(int ImageID)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            this.UpdateBounds(ImageID);
            // Grayscale also passes 3.0, the same number FxPixelize uses, though to a different
            // filter.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fGRAYSCALE, ImageID, 3.0, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxBlackNWhite(int ImageID, BitonalReduction Mode)
    {
        // Delegates with a weight of 15, which is the same value the three-argument overload
        // substitutes for weights below 1. The two overloads therefore behave alike when no usable
        // weight is given.
        return this.FxBlackNWhite(ImageID, Mode, 15);
    }

    public TorreZoStatus FxBlackNWhite(int ImageID, BitonalReduction Mode, int PalWeight)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        // Two default matrices are declared. The nearest-color and ordered-dither branches pass
        // matricex2, while the Burke, Stucki and Floyd-Steinberg branches pass matricex. Both
        // start as default, so the choice does not change what the engine receives.
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex2 = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            // Weights below 1 are replaced by 15, not raised to 1, so PalWeight 0 and PalWeight 1
            // lead to different calls. There is no upper bound on the weight.
            if (PalWeight < 1)
            {
                PalWeight = 15;
            }
            this.UpdateBounds(ImageID);
            // Subtracting 1 maps Mode values 1 through 5 to cases 0 through 4. For example, a Mode
            // whose underlying value is 3 reaches case 2 and runs fBURKEBW. A Mode value outside
            // 1..5 matches no case: UpdateBounds still runs, but no filter call is made, and
            // lastStatus keeps whatever it held before.
            switch ((int)Mode - 1)
            {
                case 0:
                    // The nearest-color reduction ignores PalWeight. It always uses a gray of 0x80
                    // in each channel, which packs to 128 + 32768 + 8388608 = 8421504.
                    // FxBlackNWhiteT reaches the same filter with a gray chosen by the caller.
                    this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fNEARESTCOLORBW, ImageID, (double)Microsoft.VisualBasic.Information.RGB(0x80, 0x80, 0x80), ref this.bounds, ref matricex2, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
                    break;

                case 1:
                    // Ordered dither passes 0.0 and, like the nearest-color case, ignores
                    // PalWeight.
                    this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fORDEREDDITHERBW, ImageID, 0.0, ref this.bounds, ref matricex2, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
                    break;

                case 2:
                    // From this case on, PalWeight goes in as the filter parameter. After the
                    // earlier check it is at least 1, or 15 if the caller passed less than 1.
                    this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fBURKEBW, ImageID, (double)PalWeight, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
                    break;

                case 3:
                    // Same weighted call as the previous case, sent to fSTUCKIBW.
                    this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fSTUCKIBW, ImageID, (double)PalWeight, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
                    break;

                case 4:
                    // Same weighted call again, sent to the FloydSteinbergBw identifier.
                    this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.FloydSteinbergBw, ImageID, (double)PalWeight, ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
                    break;
            }
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

    public TorreZoStatus FxBlackNWhiteT(int ImageID, int Threshold)
    {
        App.Rendering.ColorPalettes.Matrix3x3xFilter matricex = default(App.Rendering.ColorPalettes.Matrix3x3xFilter);
        double extra = 0.0;
        if (ImageID != 0)
        {
            // Threshold is clamped to 1..254, so 0 becomes 1 and 300 becomes 254. This keeps every
            // RGB argument in range, and the same level is then used for all three channels.
            if (Threshold < 1)
            {
                Threshold = 1;
            }
            if (Threshold > 0xfe)
            {
                Threshold = 0xfe;
            }
            this.UpdateBounds(ImageID);
            // The threshold becomes a gray color for the nearest-color filter. For example,
            // Threshold 254 packs to 254 + 65024 + 16646144 = 16711422, and Threshold 1 packs to 1
            // + 256 + 65536 = 65793.
            this.lastStatus = this.filterEngine.ApplyFilter(App.Rendering.FilterProcessor.TorreZoFilter.fNEARESTCOLORBW, ImageID, (double)Microsoft.VisualBasic.Information.RGB(Threshold, Threshold, Threshold), ref this.bounds, ref matricex, 0f, 0.5f, 1f, 0.0, 0.0, 0.0, ref extra);
        }
        else
        {
            this.lastStatus = TorreZoStatus.GenericError;
        }
        return this.lastStatus;
    }

		#endregion

		#region "Unit"
		 
		/// <summary>
		/// Stores the unit in the unitMode field without checking it. Among these methods, only
		/// FontGetUnit reads it back.
		/// </summary>
		public void FontSetUnit(UnitMode UnitMode)
		{
			unitMode = UnitMode;
		}
		/// <summary>
		/// Returns the value last stored by FontSetUnit, or the field's initial value if it was
		/// never set.
		/// </summary>
		public UnitMode FontGetUnit()
		{
			return unitMode;
		}

		#endregion
		#region "Font"
		 
		/// <summary>
		/// The count is the length of the FontFamily.Families array, which lists the font families
		/// installed on the system, so the result can differ between machines.
		/// </summary>
		public int FontGetCount()
		{
			return System.Drawing.FontFamily.Families.Length;
        }
        #endregion
	}

}
