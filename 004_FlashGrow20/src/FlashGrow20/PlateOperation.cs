/*
 * Captures plate images from a camera with switchable lights or from image files, calibrates the
 * imaging geometry and colour, and counts colonies through a staged pipeline. A count runs from
 * Snapshot through ScaledBitmap and the circular regions of RoiLimits into the shared ImageProcess
 * ip, whose stages run in PrcStep order by fall-through, and ends in per-group results written to
 * vs. The field prcStep records the last finished stage. PartialInitialization discards everything
 * from the start step before RunCountOperation redoes it. Calibration derives light levels from
 * ColorStatistics and geometric offsets from CalibrationOffsets. The statics vs, ip and po are
 * replaced by each constructor call.
 */
using System;
using System.Drawing;
using GraphicTools;
using System.Drawing.Imaging;
using System.Collections.Generic;
using DialogTools;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Net.Sockets;
using System.Text;
using resources = NewAppFG2.Properties.Resources;
using settings = NewAppFG2.Properties.Settings;
using ProcessTools;
using FlashGrow20.Data;
using NewAppFG2;


namespace FlashGrow20
{
  public class PlateOperation
  {
    /// <summary>
    /// Gathers per-channel totals over the pixel runs of an ROI, keeping only pixels with no
    /// channel at 255 and a channel sum above 384, and counting the rejected ones by cause.
    /// Averages and countedFraction are set only when more than half of the ROI's pixels pass;
    /// otherwise countedFraction is 0 and the averages stay 0, which RunCalibration tests for.
    /// </summary>
    public class ColorStatistics
    {
      public float rAvg, gAvg, bAvg;
      public float rMSD, gMSD, bMSD;
      public float rMax, gMax, bMax;
      public float rMin, gMin, bMin;
      public float countedFraction;
      public long sumR, sumR2, sumG, sumG2, sumB, sumB2;
      public int countValid;
      public int countRSat, countGSat, countBSat, countDark;
      public int maxR, minR, maxG, minG, maxB, minB;

      public ColorStatistics( Bitmap bitmap, ImageROI clipRegion )
      {
        // The max fields start at int.MinValue and the min fields at int.MaxValue, so the first
        // valid pixel replaces both; with no valid pixel they keep these sentinels.
        sumR = sumR2 = sumG = sumG2 = sumB = sumB2 = 0;
        countValid = countRSat = countGSat = countBSat = countDark = 0;
        maxR = maxG = maxB = int.MinValue;
        minR = minG = minB = int.MaxValue;
        // PxlRunX holds pairs of linear pixel indices, a start and an exclusive end. The outer
        // loop reads one pair per pass: the inner loop's initializer advances irun to the end
        // entry, and the outer loop's own increment then moves to the next start.
        int[] runX = clipRegion.PxlRunX;
        // Locking as Format32bppArgb gives one uint per pixel, with alpha in the top byte, then
        // red, green and blue. The bitmap must be unlocked before any other GDI+ use, which
        // happens right after the loop.
        BitmapData bmpData = bitmap.LockBits( new Rectangle( new Point( 0, 0 ), bitmap.Size ), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb );
        unsafe
        {
          {
            uint* pBmp = (uint*)bmpData.Scan0;
            for (int irun = 0; irun < runX.Length; irun++)
            {
              for (int p = runX[irun++], pEnd = runX[irun]; p < pEnd; p++)
              {
                unsafe
                {
                  uint color = pBmp[p];
                  // Example: the pixel 0xFF806040 gives R 128, G 96, B 64 and a sum of 288, which
                  // is not above 384, so it is rejected and counted as dark.
                  int colR = ((int)color & 0x00ff0000) >> 16;
                  int colG = ((int)color & 0x0000ff00) >> 8;
                  int colB = ((int)color & 0x000000ff) >> 0;
                  int colA = colR + colG + colB;
                  int minsum = 384;
                  // For exclude saturated and dark pixels.  Exclude saturated and dark pixels.
                  if (colR < 255 && colG < 255 && colB < 255 && colA > minsum)
                  {
                    countValid++;
                    // For accumulate totals.  Accumulate totals.
                    sumR += colR;
                    sumG += colG;
                    sumB += colB;
                    // A squared channel is at most 65025, and the sums of squares are kept in long
                    // so that large regions cannot overflow them.
                    sumR2 += colR * colR;
                    sumG2 += colG * colG;
                    sumB2 += colB * colB;
                    // For compute channel Max and Min.  Compute channel maxs and mins.
                    if (colR > maxR)
                      maxR = colR;
                    if (colR < minR)
                      minR = colR;
                    if (colG > maxG)
                      maxG = colG;
                    if (colG < minG)
                      minG = colG;
                    if (colB > maxB)
                      maxB = colB;
                    if (colB < minB)
                      minB = colB;
                  }
                  else
                  {
                    // One rejected pixel can raise several of these counters at once, for example
                    // a pixel with red and green both at 255. A pixel whose sum is exactly 384 is
                    // neither valid nor counted as dark.
                    if (colR == 255)
                      countRSat++;
                    if (colG == 255)
                      countGSat++;
                    if (colB == 255)
                      countBSat++;
                    if (colA < minsum)
                      countDark++;
                  }
                }
              }
            }
          }
        }
        bitmap.UnlockBits( bmpData );
        // Example: an ROI of 1000 pixels with 501 valid ones gives averages and a fraction of
        // 0.501; with 500 valid ones the fraction is 0.
        if (countValid > clipRegion.PixelCount / 2)
        {
          rAvg = (float)sumR / countValid;
          gAvg = (float)sumG / countValid;
          bAvg = (float)sumB / countValid;
          countedFraction = (float)countValid / clipRegion.PixelCount;
        }
        else
          countedFraction = 0.0f;
      }
    }

    /// <summary>
    /// Chosen through the ViewMode property, which maps each value onto a ColonyLayerViewer draw
    /// mode and, for some values, a ScaledMapViewer colour mode.
    /// </summary>
    public enum TASViewMode
    {
      None,
      Basin,
      Area,
      Region,
      Cluster,
      Layer
    }

    public enum ImageInteraction
    {
      None,
      ImageDiameter, ImageCenter,
      PlateDiameter,
      ShapeStyle, MinColDiam, MaxColDiam, LayerFilter,
      ValidArea, ColonyCount
    }

    /// <summary>
    /// The order of these values matters: code compares steps with &lt; and &lt;=, adds 1 to a step
    /// in RunCount, and runs the later stages by falling through switch cases in this order.
    /// </summary>
    public enum PrcStep
    {
      None, Shot, ScaledMap, RoiLimits, PreProcess,
      PrimSegment, SecSegment, Histogram, Clustering, BuildBlobs, ShapeAnalysis, CountResults
    }

    /// <summary>
    /// The calibration view and the grid the user moves and resizes on it; both are set only by
    /// RunCalibration.
    /// </summary>
    ImageView calibrationImage;

    CalibrationGrid calibrationGrid;

    /// <summary>
    /// Pixels per millimetre of the current scaled bitmap, as its pixel height over
    /// vs.mmRealHeight. Example: 1536 pixels over 96 mm gives 16. It reads scaledBmp, so scaledBmp
    /// must not be null when called.
    /// </summary>
    float pxlmmPrimary
    {
      get { return scaledBmp.Height / vs.mmRealHeight; }
    }

    /// <summary>
    /// Height in pixels of the reflected calibration capture, from which RunCalibration derives the
    /// grid scale.
    /// </summary>
    int calPxlHeight;

    ScaledMapViewer reflectedViewer;

    public ImageView capturedView;

    public ImageView processedView;

    public ImageView colorCubeView;

    /// <summary>
    /// Last image file chosen in a file dialog, passed back as the dialog's starting path next
    /// time.
    /// </summary>
    private string filePath;

    /// <summary>
    /// Captures a transmitted-light image, then a reflected-light image, and stores the derived
    /// levels and offsets in vs. An error is held back until the calibration view has been built
    /// from whatever reflected image exists, then rethrown, so _resultValid is set only when every
    /// step succeeded.
    /// </summary>
    public void RunCalibration()
    {
      bool virtualCapture = context.CaptureFromFile;
      ClearOperation();
      im.ClearImagePanels();
      _resultValid = false;
      Exception exception = null;
      System.Drawing.Bitmap topBitmap = null, backBitmap = null;
      float nominalHeight = vs.mmNominalHeight;
      float nominalDistance = vs.mmNominalDistance;
      // For a real device that is not yet valid, the first device is selected and must match the
      // registered serial number in vs.cameraSN before it is initialised; otherwise the run stops
      // before any capture.
      if (!virtualCapture && !context.ImageCaptureContext.IcManager.Control.DeviceValid)
      {
        context.ImageCaptureContext.IcManager.SelectFirstDevice();
        if (vs.cameraSN != context.ImageCaptureContext.IcManager.GetCurrentDeviceSerialNumber())
        {
          throw new ApplicationException( "The available imaging device is not registered or not selected in the current environment." );
        }
        else
        {
          context.ImageCaptureContext.IcManager.InitializeCurrentDevice();
        }
      }
      // Stored exposures are divided by 1000 for PlateCapture's exposureSec argument, and gain
      // factors are scaled by 128. Example: a blue gain of 1.25 becomes 160, and green is always
      // passed as 128.
      float bExp = vs.rExposure / 1000.0f;
      int bGain = (int)(vs.rBlueGain * 128.0f);
      int rGain = (int)(vs.rRedGain * 128.0f);
      float tExp = vs.tExposure / 1000.0f;
      int tbGain = (int)(vs.tBlueGain * 128.0f);
      int trGain = (int)(vs.tRedGain * 128.0f);
      try
      {
        float texp;
        if (virtualCapture)
        {
          topBitmap = BitmapFromFile();
          // With file input no exposure is measured, so texp is set to 1 + tExp to feed the
          // intensity formula below. Example: tExp 0.02 gives texp 1.02 and an intensity of about
          // -98.
          texp = 1.0f + tExp;
        }
        else
        {
          // An exposure of 0 makes PlateCapture search for an exposure and write it back into
          // texp. The second call therefore starts from that found value and captures at a fixed
          // exposure; only the second bitmap is kept.
          texp = 0.0f;
          topBitmap = PlateCapture( false, true, ref texp, trGain, 128, tbGain );
          topBitmap = PlateCapture( false, true, ref texp, trGain, 128, tbGain );
        }
        // The ROI is a 25 mm circle at the nominal scale, centred on (0,0), the point from which
        // the calibration offsets are also measured.
        float pxlmmTop = topBitmap.Height / nominalHeight;
        ImageROI roi = ImageROI.Circle( topBitmap.Size, 0, 0, (float)(25.0 * pxlmmTop) );
        ColorStatistics topStatistics = new ColorStatistics( topBitmap, roi );
        // Less than half of the region passing the saturation and darkness test leaves the
        // averages at 0, so there are no levels to compute.
        if (topStatistics.countedFraction == 0.0f)
        {
          throw new ApplicationException( "Transmitted light error: the image is too dark or too light" );
        }
        // Levels are percentages. Example: tExp 0.012 and texp 0.010 give an intensity of 20; a
        // red average of 110 against a green average of 100 gives a red level of 10.
        vs.tIntensity = (tExp / texp - 1.0f) * 100.0f;
        vs.tRedLevel = (topStatistics.rAvg / topStatistics.gAvg - 1.0f) * 100.0f;
        vs.tBlueLevel = (topStatistics.bAvg / topStatistics.gAvg - 1.0f) * 100.0f;
        float fexp;
        if(virtualCapture)
        {
          backBitmap = BitmapFromFile();
          fexp = 1.0f + bExp;
        }
        else
        {
          fexp = 0.0f;
          backBitmap = PlateCapture( true, false, ref fexp, rGain, 128, bGain );
        }
        float captureOffXmm = 0, captureOffYmm = 0, captureOffZmm = 0, circularity = 0;
        // Fills the three offsets and the circularity by locating the pattern circle in the
        // reflected image through ip; it throws when no circle is found.
        CalibrationOffsets( backBitmap, nominalHeight, nominalDistance, out captureOffXmm, out captureOffYmm, out captureOffZmm, out circularity );
        vs.mmCalOffX = captureOffXmm;
        vs.mmCalOffY = captureOffYmm;
        vs.mmCalOffZ = captureOffZmm;
        vs.Circularity70mm = circularity;
        // A ring bounded by 75 mm and 40 mm at the nominal scale; the reflected check below needs
        // at least 70 % valid pixels, a stricter bound than the half that ColorStatistics itself
        // requires.
        roi = ProcessTools.ImageROI.Ring( backBitmap.Size, 0, 0, backBitmap.Height * 75 / nominalHeight, backBitmap.Height * 40 / nominalHeight );
        ColorStatistics backStatistics = new ColorStatistics( backBitmap, roi );
        if (backStatistics.countedFraction < 0.7f)
        {
          throw new ApplicationException( "Reflected light error: the image is too dark or too light or doesn't fit to the pattern" );
        }
        vs.rIntensity = (bExp / fexp - 1.0f) * 100.0f;
        vs.rRedLevel = (backStatistics.rAvg / backStatistics.gAvg - 1.0f) * 100.0f;
        vs.rBlueLevel = (backStatistics.bAvg / backStatistics.gAvg - 1.0f) * 100.0f;
      }
      catch (Exception ex)
      {
        // The exception is kept rather than thrown so that the view block below still runs when a
        // reflected image was captured.
        exception = ex;
      }
      // Any earlier scaled bitmap is disposed and replaced by a new reflected capture taken with
      // gains corrected by the levels just measured. On file input the reflected image is cloned
      // instead.
      if (backBitmap != null)
      {
        if (scaledBmp != null)
        {
          scaledBmp.Dispose();
          scaledBmp = null;
        }
        int pxlHeight = vs.nominalPxlHeight;
        calPxlHeight = backBitmap.Height;
        float pxlmm00 = calPxlHeight / vs.mmRealHeight;
        // Example: a nominal red gain of 1.0 and a red level of 10 give a correction of 1.1 and a
        // gain of (int)(128 / 1.1 + 0.5) = 116.
        float redCorrection = (100.0f + vs.rRedLevel) / 100.0f;
        int rGain00 = (int)(128.0f * vs.rNomRedGain / redCorrection + 0.5f);
        float blueCorrection = (100.0f + vs.rBlueLevel) / 100.0f;
        int bGain00 = (int)(128.0f * vs.rNomBlueGain / blueCorrection + 0.5f);
        float texp = 0;
        // With texp at 0, the live capture runs the exposure search. CapturedImage and scaledBmp
        // then refer to the same bitmap.
        Bitmap workBmp = virtualCapture ? (Bitmap) backBitmap.Clone() : PlateCapture( true, false, ref texp, rGain00, 128, bGain00 );
        scaledBmp = workBmp;
        CapturedImage = scaledBmp;
        calibrationImage = new ImageView( 
          "Calibration Image", ImageView.ViewType.Map,
          scaledBmp.Size, vs.mmNominalHeight, ip );
        im.AddView( calibrationImage );
        reflectedViewer = new ScaledMapViewer( ip );
        reflectedViewer.clipROI = ImageROI.FromSizeAndMargin( scaledBmp.Size, 0 );
        calibrationImage.AddViewer( reflectedViewer );
        calibrationGrid = new CalibrationGrid();
        calibrationGrid.enabledInteractions = CalibrationGrid.Interaction.Resize | CalibrationGrid.Interaction.Move;
        // The grid is drawn at 80 mm and may be resized between 70 and 90 mm, all converted with
        // pxlmm00. The Y offset is negated because millimetre Y and pixel Y have opposite signs,
        // matching CalibrationOffsets and calibrationGrid_Event.
        calibrationGrid.diameter = 80.0f * pxlmm00;
        calibrationGrid.maxDiam = 90.0f * pxlmm00;
        calibrationGrid.minDiam = 70.0f * pxlmm00;
        calibrationGrid.Event += new GenericEventHandler( calibrationGrid_Event );
        calibrationGrid.center = new PointF( vs.mmCalOffX * pxlmm00, -vs.mmCalOffY * pxlmm00 );
        calibrationGrid.color = Color.Blue;
        calibrationGrid.lineWidth = 0.2f * pxlmm00;
        calibrationGrid.fontSize = 2.0f * pxlmm00;
        calibrationImage.AddItem( calibrationGrid );
        im.SelectView( "Calibration Image" );
        im.RefreshView( "Calibration Image" );
      }
      if (exception != null)
      {
        throw exception;
      }
      _resultValid = true;
    }

    /// <summary>
    /// Shows the image file dialog starting at the last path, remembers the choice, and loads the
    /// file as a Bitmap.
    /// </summary>
    private Bitmap BitmapFromFile()
    {
      filePath = FileTools.ImageFilePathDialog( filePath );
      return (Bitmap) System.Drawing.Bitmap.FromFile( filePath );
    }

    /// <summary>
    /// Drops the calibration panels and views and marks the result invalid; values already written
    /// to vs are not restored.
    /// </summary>
    public void CancelCalibrationRun()
    {
      im.ClearImagePanels();
      im.ClearImageViews();
      _resultValid = false;
    }

    public void SaveCalibrationRun()
    {
      throw new NotImplementedException( "XQ" );
    }

    /// <summary>
    /// Moves or resizes the calibration grid after one of the offsets in vs has changed, converting
    /// millimetres with pxlmmPrimary. A null name, or no grid yet, does nothing; other names only
    /// refresh the view.
    /// </summary>
    public void UpdateCalibrationParameter( string parameterName )
    {
      if (parameterName == null)
        return;
      if (calibrationGrid == null)
        return;
      switch (parameterName)
      {
        case "OffsetX":
          calibrationGrid.center.X = vs.mmCalOffX * pxlmmPrimary;
          break;
        case "OffsetY":
          calibrationGrid.center.Y = -vs.mmCalOffY * pxlmmPrimary;
          break;
        case "OffsetZ":
          calibrationGrid.diameter = 80.0f * pxlmmPrimary;
          break;
        case "TRedLevel":
          break;
        case "RRedLevel":
          break;
        case "TIntensity":
          break;
        case "TBlueLevel":
          break;
        case "RIntensity":
          break;
        case "RBlueLevel":
          break;
      }
      im.RefreshView( "Calibration Image" );
    }

    /// <summary>
    /// Makes the current measurement the new reference. Reflected values and transmitted colour
    /// levels are copied, while the transmitted intensity is compounded with the old reference.
    /// Example: reference 10 and measured 10 give factors of 100/110 each, a product of 0.8264 and
    /// a new reference of 21, the same as (1.1 × 1.1 − 1) × 100.
    /// </summary>
    public void SetCalibrationReference()
    {
      float nomIntense = vs.tNomIntensity;
      float factor = 100.0f / (100.0f + nomIntense);
      float meas = vs.tIntensity;
      float mfactor = 100.0f / (100.0f + meas);
      float newfactor = factor * mfactor;
      float newMes = 100.0f * (1.0f - newfactor) / newfactor;
      vs.rNomIntensity = vs.rIntensity;
      vs.rNomBlueLevel = vs.rBlueLevel;
      vs.rNomRedLevel = vs.rRedLevel;
      vs.tNomIntensity = newMes;
      vs.tNomBlueLevel = vs.tBlueLevel;
      vs.tNomRedLevel = vs.tRedLevel;
    }

    private TASViewMode viewMode = TASViewMode.Region;

    /// <summary>
    /// Setting the mode has no effect before BuildProcessedView has created colonyLayerViewer.
    /// Basin, Area and Region change only the layer drawing; None, Cluster and Layer also recolour
    /// the background map and invalidate the processed view.
    /// </summary>
    public TASViewMode ViewMode
    {
      get { return viewMode; }
      set
      {
        if (colonyLayerViewer == null)
          return;
        viewMode = value;
        switch (viewMode)
        {
          case TASViewMode.Basin:
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.Basin;
            break;
          case TASViewMode.Area:
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.Area;
            break;
          case TASViewMode.Region:
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.Region;
            break;
          case TASViewMode.None:
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.None;
            processedMapViewer.colorMode = ScaledMapViewer.ColorMode.Gray;
            if (processedView != null)
              processedView.Invalidate();
            break;
          case TASViewMode.Cluster:
            processedMapViewer.colorMode = ScaledMapViewer.ColorMode.Cluster;
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.Default;
            if (processedView != null)
              processedView.Invalidate();
            break;
          case TASViewMode.Layer:
            processedMapViewer.colorMode = ScaledMapViewer.ColorMode.Layer;
            colonyLayerViewer.drawMode = ColonyLayerViewer.DrawMode.Default;
            if (processedView != null)
              processedView.Invalidate();
            break;
        }
        im.RefreshView( "Processed Image" );
      }
    }

    public void AddColonyClass()
    {
      throw new NotImplementedException( "XQ" );
    }

    public void RemoveColonyClass()
    {
      throw new NotImplementedException( "XQ" );
    }

    public void CountModeChanged()
    {
      throw new NotImplementedException( "XQ.  >>>  CountModeChanged()" );
    }

    public void NewMarkColor( Color color )
    {
      throw new NotImplementedException( "XQ" );
    }

    /// <summary>
    /// Applies an accept, reject, merge, split or clear action from the colour box to
    /// ip.editFilter, stores the resulting filter string as the current colony's KeptBlobColors,
    /// and reruns the pipeline from BuildBlobs. For per-layer or per-pair actions, data must be a
    /// boxed int. Handled ids return true, others false.
    /// </summary>
    public object EditColorFilter( TwinColorBox.EventId eventId, object data )
    {
      switch (eventId)
      {
        case TwinColorBox.EventId.AcceptAll:
          // Only these first three actions catch their errors and show them in a message box;
          // exceptions from the later actions reach the caller.
          try
          {
            ip.editFilter.AcceptAll();
            context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
            context.RefreshOperation( PrcStep.BuildBlobs );
          }
          catch (Exception exception)
          {
            MessageBox.Show( exception.Message + "\n" + exception.StackTrace );
          }
          return true;
        case TwinColorBox.EventId.AcceptLayer:
          try
          {
            ip.editFilter.AcceptLayer( (int) data );
            context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
            context.RefreshOperation( PrcStep.BuildBlobs );
          }
          catch (Exception exception)
          {
            MessageBox.Show( exception.Message + "\n" + exception.StackTrace );
          }
          return true;

        case TwinColorBox.EventId.ClearAll:
          try
          {
            // Without an edit filter the kept colours are simply emptied, and no rerun is
            // requested.
            if (ip.editFilter == null)
              context.MethodContext.CurrentColony.KeptBlobColors = string.Empty;
            else
            {
              ip.editFilter.ClearAll();
              context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
              context.RefreshOperation( PrcStep.BuildBlobs );
            }
          }
          catch (Exception exception)
          {
            MessageBox.Show( exception.Message + "\n" + exception.StackTrace );
          }
          return true;
        case TwinColorBox.EventId.MergeAcceptAll:
          ip.editFilter.MergeAcceptAll();
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;
        case TwinColorBox.EventId.MergeAcceptPair:
          ip.editFilter.MergeAcceptPair( (int) data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.MergeRejectAll:
          ip.editFilter.MergeRejectAll();
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.MergeRejectPair:
          ip.editFilter.MergeRejectPair( (int) data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.RejectAll:
          ip.editFilter.RejectAll();
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.RejectLayer:
          ip.editFilter.RejectLayer( (int) data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.SplitAcceptAll:
          ip.editFilter.SplitAcceptAll( (int)data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.SplitAcceptPair:
          ip.editFilter.SplitAcceptPair( (int)data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.SplitRejectAll:
          ip.editFilter.SplitRejectAll( (int)data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;

        case TwinColorBox.EventId.SplitRejectPair:
          ip.editFilter.SplitRejectPair( (int)data );
          context.MethodContext.CurrentColony.KeptBlobColors = ip.editFilter.GetFilterString();
          context.RefreshOperation( PrcStep.BuildBlobs );
          return true;
      }
      return false;
    }

    /// <summary>
    /// A negative index clears the highlighted layer. Otherwise the layer at that index in the
    /// accept joint is highlighted, and an index error is reported in a message box instead of
    /// being thrown.
    /// </summary>
    public void AcceptSelect( int idx )
    {
      if (layerSelectionViewer == null)
        return;
      if (idx < 0)
        colonyLayerViewer.selectedLayer = null;
      else
        if (ip.editFilter != null)
        {
          try
          {
            ImageProcess.Layer ll = ip.editFilter.acceptJoint[idx];
            colonyLayerViewer.selectedLayer = ll;
          }
          catch (Exception exception)
          {
            MessageBox.Show( exception.Message + "\n" + exception.StackTrace );
          }
        }
      im.RefreshView( "Processed Image" );
    }

    /// <summary>
    /// Acts only once a count has reached CountResults. It sets ip.editFilterIdx from editGroupIdx
    /// before reading the reject joint.
    /// </summary>
    public void RejectSelect( int idx )
    {
      if (prcStep < PrcStep.CountResults)
        return;
      if (idx < 0)
        colonyLayerViewer.selectedLayer = null;
      else
      {
        ip.editFilterIdx = editGroupIdx;
        ImageProcess.Layer ll = ip.editFilter.rejectJoint[idx];
        colonyLayerViewer.selectedLayer = ll;
      }
      im.RefreshView( "Processed Image" );
    }

    public void CountGroupChanged()
    {
      throw new NotImplementedException( "XQ" );
    }

    /// <summary>
    /// Searches for an exposure with the camera under the lights chosen by vs.lightMode, keeping
    /// the last frame in primaryBitmap. It then stores in vs.exposureTime the value that
    /// PlateCapture(int, float) turns back into the exposure found, and reruns the count from Shot.
    /// </summary>
    public void SetAutoExposure()
    {
      if (context.CaptureFromFile)
        throw new ApplicationException( "Selected imaging device doesn't support exposure times." );
      bool topLight, backLight;
      float vsExp;
      int vsrGain, vsgGain, vsbGain;
      GetCaptureValues( out topLight, out backLight, out vsExp, out vsrGain, out vsgGain, out vsbGain );
      // The device port is initialised before the lights are switched. A failure to switch them
      // off afterwards is ignored, so a good exposure result is not lost.
      context.FlashDevice.DevicePortInit();
      try
      {
        context.FlashDevice.SetLight( topLight, backLight );
      }
      catch (IOException)
      {
        throw new IOException( "Can't set imaging device lightning.\nMake sure the device is correctly connected and powered on." );
      }
      float expIni = backLight ? vs.trIniExp : vs.rfIniExp;
      vsExp = GetBestExposure( expIni, vsrGain, vsgGain, vsbGain, out primaryBitmap, GetImageRegion( new System.Drawing.Size( 1536, 1536 ) ) );
      try
      {
        context.FlashDevice.SetLight( false, false );
      }
      catch
      {

      }
      // This divides by the same factor that PlateCapture(int, float) multiplies by, including its
      // use of rNomExposure for every light mode. Example: rNomExposure 11.11 and an intensity of
      // 0 give a factor of 1, so an exposure of 0.02 is stored as 20.
      float exp = vs.rNomExposure / 11.11f;
      // This picks the transmitted intensity when the back light is on, as GetCaptureValues does
      // for light modes 2 and 3.
      float inten = backLight ? vs.tIntensity : vs.rIntensity;
      float redFactor = (100.0f + inten) / 100.0f;
      float factor = exp / redFactor;
      float newVsExp = vsExp / factor;
      vs.exposureTime = newVsExp * 1000;
      context.RefreshOperation( PrcStep.Shot );
    }

    /// <summary>
    /// The colony group that editing acts on: -1 in the six listed states, where editing is off,
    /// otherwise the current colony's IdxCountResult.
    /// </summary>
    private int editGroupIdx
    {
      get
      {
        bool noedit = false;
        if (context.State == NewAppFG2.ProcessContext.ProcessState.CountRun)
        { 
          noedit = true;
        }
        if (context.State == NewAppFG2.ProcessContext.ProcessState.ExternalCounter)
        {
          noedit = true;
        }
        if (context.State == NewAppFG2.ProcessContext.ProcessState.SATParams)
        {
          noedit = true;
        }
        if (context.State == NewAppFG2.ProcessContext.ProcessState.WorksheetOperation)
        {
          noedit = true;
        }
        if (context.State == NewAppFG2.ProcessContext.ProcessState.Verification)
        {
          noedit = true;
        }
        if (context.State == NewAppFG2.ProcessContext.ProcessState.ImageCaptureSettings)
        {
          noedit = true;
        }

        if (noedit)
          return -1;
        else
          return context.MethodContext.CurrentColony.IdxCountResult;
      }
    }

    public void RefreshColorCube()
    {

      UpdateCubeView();
      im.RefreshView( "Color Cube" );

    }

    public void RefreshProcessedView()
    {
      UpdateProcessedView();
      im.RefreshView( "Processed Image" );
    }

    private void debugDialog_PropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      throw new NotImplementedException( "XQ" );
    }

    /// <summary>
    /// Full path of the bitmap written after every live capture by WriteLastImage; it lies in the
    /// application's version data folder.
    /// </summary>
    public string LastCapturedImage
    {
      get { return Path.Combine( AppDataPathProvider.Instance.GetVersionDataFolderPath(), "lastCapturedImage.bmp" ); }
    }

    private bool _resultValid;

    public bool ResultValid
    {
      get { return _resultValid; }
    }

    private PrcStep prcStep = PrcStep.None;

    public PrcStep Step
    {
      get { return prcStep; }
    }

    /// <summary>
    /// Loads the file, keeps a clone as the primary image and disposes the loaded copy. The step
    /// becomes ScaledMap, so a later RunCount that asks for a later start is lowered to RoiLimits.
    /// </summary>
    public void SetPrimaryBitmap( string path )
    {
      _resultValid = false;
      Bitmap bmp = new Bitmap( path );
      primaryBitmap = (Bitmap) bmp.Clone();
      bmp.Dispose();
      bmp = null;
      prcStep = PrcStep.ScaledMap;
    }

    public void SetPrimaryBitmap( Bitmap bitmap )
    {
      _resultValid = false;
      primaryBitmap = (Bitmap)bitmap.Clone();
      prcStep = PrcStep.ScaledMap;
    }

    /// <summary>
    /// Uses the same file as both the primary and the scaled image, skipping the scaling step. The
    /// step becomes RoiLimits, so a later RunCount that asks for a later start is lowered to
    /// PreProcess.
    /// </summary>
    public void SetScaledBitmap( string path )
    {
      _resultValid = false;
      SetPrimaryBitmap( path );
      Bitmap bmp = new Bitmap( path );
      scaledBmp = (Bitmap) bmp.Clone();
      bmp.Dispose();
      bmp = null;
      prcStep = PrcStep.RoiLimits;
    }

    public void SetScaledBitmap( Bitmap bitmap )
    {
      _resultValid = false;
      SetPrimaryBitmap( bitmap );
      scaledBmp = (Bitmap)bitmap.Clone();
      prcStep = PrcStep.RoiLimits;
    }

    /// <summary>
    /// The start is lowered so that no unfinished stage is skipped. Example: with prcStep at
    /// Histogram, a request for BuildBlobs becomes Clustering.
    /// </summary>
    public void RunCount( PrcStep fromStep )
    {
      _resultValid = false;
      if (fromStep > prcStep + 1)
        fromStep = prcStep + 1;
      PartialInitialization( fromStep );
      RunCountOperation( fromStep );
    }

    /// <summary>
    /// Runs a full count on an image file without capture, starting at the scaling step.
    /// </summary>
    public void RunCount( string bitmapPath )
    {
      _resultValid = false;
      primaryBitmap = new Bitmap( bitmapPath );
      PartialInitialization( PrcStep.ScaledMap );
      RunCountOperation( PrcStep.ScaledMap );
    }

    public void ClearCountResults()
    {
      vs.ClearCountResults();
      _resultValid = false;
    }

    /// <summary>
    /// Resets to PrcStep.None, disposes the primary image and clears the nullable count-circle
    /// values. The RoiLimits stage reads those values with .Value, so they must be set again before
    /// the next count or it throws.
    /// </summary>
    public void ClearOperation()
    {
      if (im != null)
      {
        im.ClearImagePanels();
        im.Refresh();
      }
      ip.ClearProcessItems();
      if (primaryBitmap != null)
      {
        primaryBitmap.Dispose();
        primaryBitmap = null;
      }
      vs.countCircleX = null;
      vs.countCircleY = null;
      vs.countCircleDiameter = null;
      _resultValid = false;
      prcStep = PrcStep.None;
    }

    /// <summary>
    /// Shared by every instance and replaced by each constructor call; static helpers such as
    /// CalibrationOffsets and GetImageRegion work only through them.
    /// </summary>
    public static OperationValueSource vs;
    /// <summary>
    /// wholeROI covers the scaled image. imageROI is the processing circle, and image8ROI and
    /// image16ROI are the same circle widened by 16 and 32 pixels. countROI is the counting region,
    /// edited by the count circle and the area tools.
    /// </summary>
    ImageROI wholeROI;
    ImageROI imageROI;
    ImageROI image8ROI;
    ImageROI image16ROI;
    ImageROI countROI;
    public static ImageProcess ip;
    public static PlateOperation po;

    public bool CalibrationResultValid
    {
      get { return _resultValid; }
      set { _resultValid = value; }
    }

    public Bitmap CapturedImage { get; set; }

    public Bitmap FinalImage { get; set; }
    Bitmap primaryBitmap;
    Bitmap scaledBmp;
    public Bitmap _autoProcessedImage;

    /// <summary>
    /// The setter stores a clone, so later changes to the caller's bitmap do not reach the stored
    /// image; null clears it.
    /// </summary>
    public Bitmap AutoProcessedImage
    {
      get { return _autoProcessedImage; }
      set
      {
        if (value != null)
          _autoProcessedImage = (Bitmap) value.Clone();
        else
          _autoProcessedImage = null;
      }
    }

    /// <summary>
    /// Discards every result from fromStep onward. The first four cases fall through to each other,
    /// so starting at Shot frees both bitmaps, the ROIs and the colour-map level of ip. Later steps
    /// reset ip at the level matching the step only, and ShapeAnalysis, CountResults and None
    /// discard nothing.
    /// </summary>
    private void PartialInitialization( PrcStep fromStep )
    {
      switch (fromStep)
      {
        case PrcStep.Shot:
          if (primaryBitmap != null)
          {
            primaryBitmap.Dispose();
            primaryBitmap = null;
          }
          goto case PrcStep.ScaledMap;
        case PrcStep.ScaledMap:
          if (scaledBmp != null)
          {
            scaledBmp.Dispose();
            scaledBmp = null;
            ip.sourceBmp = null;
          }
          goto case PrcStep.RoiLimits;
        case PrcStep.RoiLimits:
          wholeROI = null;
          imageROI = null;
          image8ROI = null;
          image16ROI = null;
          goto case PrcStep.PreProcess;
        case PrcStep.PreProcess:
          ip.ReinitProcess( ImageProcess.PrcLevel.ColorMap );
          break;
        case PrcStep.PrimSegment:
          ip.ReinitProcess( ImageProcess.PrcLevel.PrimSegment );
          break;
        case PrcStep.SecSegment:
          ip.ReinitProcess( ImageProcess.PrcLevel.SecSegment );
          break;
        case PrcStep.Histogram:
          ip.ReinitProcess( ImageProcess.PrcLevel.Histograms );
          break;
        case PrcStep.Clustering:
          ip.ReinitProcess( ImageProcess.PrcLevel.Clusters );
          break;
        case PrcStep.BuildBlobs:
          ip.ReinitProcess( ImageProcess.PrcLevel.Filters );
          break;
      }
    }

    /// <summary>
    /// Runs the capture, scaling and ROI steps through the ref parameters, advancing prcStep after
    /// each. _runningCore is cleared only when the switch completes, so an early return leaves it
    /// set for the caller to detect.
    /// </summary>
    private static void RunOperationCore( PrcStep fromStep, ref PlateOperation plateOperation, ref PrcStep prcStep )
    {
      _runningCore = true;
      _exceptionDuringRunOperationCore = false;

      switch (fromStep)
      {
        case PrcStep.Shot:
          if (!plateOperation.Snapshot())
          {
            return;
          }

          // Both the raw capture and the scaled map are handed to ImageSaver under fixed tags.
          NewAppFG2.ImageSaver.Instance.SaveImage( "SFC01", plateOperation.primaryBitmap );

          prcStep = PrcStep.Shot;
          goto case PrcStep.ScaledMap;
        case PrcStep.ScaledMap:
          // The whole primary image is drawn into a square of pxlScaledHeight pixels, shifted by
          // the negated offsets; any part moved outside the square is cut off.
          plateOperation.scaledBmp = plateOperation.ScaledBitmap( plateOperation.primaryBitmap, vs.pxlScaledHeight, vs.pxlScaledHeight, -vs.pxlScaledOffX, -vs.pxlScaledOffY );

          NewAppFG2.ImageSaver.Instance.SaveImage( "SFC02", plateOperation.scaledBmp );

          prcStep = PrcStep.ScaledMap;
          goto case PrcStep.RoiLimits;
        case PrcStep.RoiLimits:
          plateOperation.CapturedImage = plateOperation.scaledBmp;
          // _Preprocess works on image16ROI and image8ROI while segmentation works on imageROI, so
          // each earlier stage covers a wider circle than the stage that reads its output.
          plateOperation.wholeROI = ImageROI.FromSizeAndMargin( vs.pxlScaledSize, 0 );
           plateOperation.imageROI = ImageROI.Circle( vs.pxlScaledSize, 
              vs.countCircleX.Value, vs.countCircleY.Value, vs.ProcessImageDiameter );
            plateOperation.image8ROI = ImageROI.Circle( vs.pxlScaledSize, 
              vs.countCircleX.Value, vs.countCircleY.Value, vs.ProcessImageDiameter + 16 );
           plateOperation.image16ROI = ImageROI.Circle( vs.pxlScaledSize, 
              vs.countCircleX.Value, vs.countCircleY.Value, vs.ProcessImageDiameter + 32 );
          prcStep = PrcStep.RoiLimits;
          break;
      }

      _runningCore = false;
    }

    /// <summary>
    /// Redoes the steps from fromStep to the end, computes per-group results with the spiral mode's
    /// method, and refreshes or first builds the captured and processed views. Only starts at or
    /// before RoiLimits touch the captured view.
    /// </summary>
    private void RunCountOperation( PrcStep fromStep )
    {
      if (fromStep <= PrcStep.RoiLimits)
      {
        _runningCore = true;
        PlateOperation po = this;
        DateTime tTime = DateTime.Now;
        RunOperationCore( fromStep, ref po, ref prcStep );
        // A cancelled file dialog leaves _runningCore set and no image to process.
        if (_runningCore)
          return;
        if (capturedView == null)
          BuildCapturedView();
        UpdateCapturedView();
        capturedView.Invalidate();
      }
      if (fromStep < PrcStep.PreProcess)
      {
        // ip is reinitialised with the scaled bitmap only when a new one may have been made; later
        // starts keep ip's existing maps.
        ip.InitProcess( scaledBmp );
      }
      if (fromStep < PrcStep.CountResults)
      {
        // _CountImageProcess receives fromStep as its data argument and casts it back to PrcStep.
        ip.PointerEnabledRun( _CountImageProcess, fromStep );
      }
      FinalImage = scaledBmp;
      // Mode 0 uses SetSpreadResults, mode 22 uses SetTotalCountResults, and these two compute the
      // same values. Any other mode uses ring-based spiral counting, with each colony class's
      // diameter limits converted from millimetres by pxlmmScaled. All of them read countROI,
      // which is rebuilt only in _BuildBlobs and by the count-circle and area handlers.
      if (vs.spiralMode == 0)
      {
        for (int iGroup = 0; iGroup < vs.GroupCount; iGroup++)
        {
          SetSpreadResults( iGroup, countROI, vs[iGroup].pxlMaxDiam, vs[iGroup].pxlMinDiam );
        }
      }
      else if (vs.spiralMode == 22)
      {
        for (int iGroup = 0; iGroup < vs.GroupCount; iGroup++)
        {
          SetTotalCountResults( iGroup, countROI, vs[iGroup].pxlMaxDiam, vs[iGroup].pxlMinDiam );
        }
      }
      else
      {
        for (int i = 0; i < context.MethodContext.CurrentMethod.colonyClassSettings.Colonies.Count; i++)
        { 
            SetSpiralResults(i, countROI, (float)context.MethodContext.CurrentMethod.colonyClassSettings.Colonies[i].maxDiameter * vs.pxlmmScaled,
                (float)context.MethodContext.CurrentMethod.colonyClassSettings.Colonies[i].minDiameter * vs.pxlmmScaled);
        }
      }
      _resultValid = true;
      prcStep = PrcStep.CountResults;
      if (processedView == null)
      {
        BuildProcessedView();
      }
      UpdateProcessedView();
      processedView.Invalidate();
      im.SelectView( "Processed Image" );
      im.Refresh();

    }

    /// <summary>
    /// Counts the group's shapes inside countROI within the diameter limits, then scales up by the
    /// part of the plate that countROI leaves out. The excluded fraction reads the countROI of the
    /// static po, not the countROI parameter. Example: a plate 1000 pixels across has 785398
    /// pixels; a region of 706858 excludes 0.1, so a count of 90 gives an estimate of 100.
    /// </summary>
    private void SetSpreadResults( int groupIdx, ImageROI countROI, float maxDiam, float minDiam )
    {
      ImageProcess.ColorFilter group = ip.colorFilterList[groupIdx];
      group.shapeFilter.InvalidateAllItems();
      int count = group.shapeFilter.ValidateItems( countROI, maxDiam, minDiam );
      vs[groupIdx].colonyCount = count;
      float plateDiam = vs.pxlPlateDiam;
      float plateArea = (float)(plateDiam * plateDiam * Math.PI / 4);
      // For exclude data fraction.  Exclude data fraction.
      float excludedFraction = 1 - (float)po.countROI.PixelCount / plateArea;
      vs.ExcludedFraction = excludedFraction * 100;
      vs[groupIdx].estim = (int)Math.Round( count / (1 - excludedFraction ) );
      // The counted volume is the inoculated volume reduced by the excluded fraction. Example: 100
      // with 0.1 excluded gives 90, and a dilution factor of 10 with 90 colonies gives 10 per unit
      // of volume.
      if (vs.inoculatedVolume.HasValue )
      {
        double volume = (double)vs.inoculatedVolume.Value * (1 - excludedFraction);
        vs[groupIdx].countVol = volume;
        if (context.MethodContext.CurrentMethod.dilutionFactor.HasValue)
          vs[groupIdx].cfuml = context.MethodContext.CurrentMethod.dilutionFactor.Value * count / volume;
      }
    }

    private void SetTotalCountResults( int groupIdx, ImageROI countROI, float maxDiam, float minDiam )
    {
      ImageProcess.ColorFilter group = ip.colorFilterList[groupIdx];
      group.shapeFilter.InvalidateAllItems();
      int count = group.shapeFilter.ValidateItems( countROI, maxDiam, minDiam );
      vs[groupIdx].colonyCount = count;
      float plateDiam = vs.pxlPlateDiam;
      float plateArea = (float)(plateDiam * plateDiam * Math.PI / 4);
      // For exclude data fraction.  Exclude data fraction.
      float excludedFraction = 1 - (float)po.countROI.PixelCount / plateArea;
      vs.ExcludedFraction = excludedFraction * 100;
      vs[groupIdx].estim = (int)Math.Round( count / (1 - excludedFraction ) );
      if (vs.inoculatedVolume.HasValue )
      {
        double estimVol = (double)vs.inoculatedVolume.Value * (1 - excludedFraction);
        vs[groupIdx].countVol = estimVol;
        if (context.MethodContext.CurrentMethod.dilutionFactor.HasValue)
          vs[groupIdx].cfuml = context.MethodContext.CurrentMethod.dilutionFactor.Value * count / estimVol;
      }
    }

    /// <summary>
    /// Counts ring by ring outward between successive gridDiam values, using six rings, so gridDiam
    /// needs at least seven entries and spiralVolumes six. Counting stops once counted reaches
    /// vs.limCount, checked before each ring, so the last ring used may push the total past it.
    /// Each ring adds its volume in proportion to how much of it lies inside countROI.
    /// </summary>
    private void SetSpiralResults( int groupIdx, ImageROI countROI, float maxDiam, float minDiam )
    {
      float[] vol = vs.spiralVolumes;
      int limTip = vs.limCount;
      int counted = 0;
      float volume = 0;
      ImageProcess.ColorFilter group = ip.colorFilterList[groupIdx];
      group.shapeFilter.InvalidateAllItems();
      for (int iR = 0; iR < 6 && counted < limTip; iR++)
      {
        ImageROI coherRoi = ImageROI.Ring( po.scaledBmp.Size, 0, 0, vs.gridDiam[iR] * vs.pxlmmScaled, vs.gridDiam[iR + 1] * vs.pxlmmScaled );
        ImageROI slice = ImageROI.AndRegion( countROI, coherRoi );
        counted += group.shapeFilter.ValidateItems( slice, maxDiam, minDiam );
        // Example: a ring volume of 10 with half its pixels inside countROI adds 5.
        volume += vol[iR] * slice.PixelCount / coherRoi.PixelCount;
      }
      float estimVol = volume / 1000;
      ImageROI roi = ImageROI.Ring( po.scaledBmp.Size, 0, 0, vs.gridDiam[0] * vs.pxlmmScaled, vs.gridDiam[6] * vs.pxlmmScaled );
      ImageROI reg = ImageROI.AndRegion( countROI, roi );
      vs.ExcludedFraction = 100 * (1 - (float)reg.PixelCount / (float)roi.PixelCount);
      // For register count.  Register count.
      vs[groupIdx].colonyCount = counted;
      vs[groupIdx].countVol = (double)estimVol;
      if (context.MethodContext.CurrentDilutionFactor.HasValue)
        vs[groupIdx].cfuml = context.MethodContext.CurrentDilutionFactor.Value * counted / estimVol;
      // The estimate scales the count by the ratio of the inoculated volume to the volume actually
      // covered, with both brought to the same unit by the factor of 1000.
      vs[groupIdx].estim = (int)Math.Round( counted * vs.inoculatedVolume.Value * 1000 / volume );
    }

    /// <summary>
    /// Returns the fraction of the reference area that countROI keeps, not the excluded part. The
    /// reference is the spiral grid's outer ring when spiralMode is non-zero, otherwise the full
    /// plate disc.
    /// </summary>
    private float GetExcludedFraction()
    {
      if (vs.spiralMode != 0)
      {
        ImageROI roi = ImageROI.Ring( scaledBmp.Size, 0, 0, vs.gridDiam[0] * vs.pxlmmScaled, vs.gridDiam[6] * vs.pxlmmScaled );
        ImageROI reg = ImageROI.AndRegion( countROI, roi );
        return (float)reg.PixelCount / roi.PixelCount;
      }
      else
      {
        float plateDiam = vs.pxlPlateDiam;
        float plateArea = (float)(plateDiam * plateDiam * Math.PI / 4);
        return countROI.PixelCount / plateArea;
      }
    }

    /// <summary>
    /// Saves the bitmap to LastCapturedImage and then disposes it, so callers pass a clone of any
    /// image they still need.
    /// </summary>
    private void WriteLastImage( Bitmap image )
    {
      image.Save( LastCapturedImage );
      image.Dispose();
    }

    /// <summary>
    /// Loads the primary image from a file chosen in a dialog, naming the plate after the file, or
    /// captures it with the stored light mode and exposure. Returns false only when the dialog is
    /// cancelled.
    /// </summary>
    private bool Snapshot()
    {
      if (context.CaptureFromFile)
      {
        filePath = FileTools.ImageFilePathDialog( filePath );
        if (filePath == null)
        {
          return false;
        }
        primaryBitmap = (Bitmap)System.Drawing.Bitmap.FromFile( filePath );
        context.MethodContext.PlateId = Path.GetFileNameWithoutExtension( filePath );
      }
      else
      {
        primaryBitmap = PlateCapture( vs.lightMode, vs.exposureTime );
        WriteLastImage( (Bitmap) primaryBitmap.Clone() );
      }


      return true;
    }

    private Bitmap ScaledBitmap( Bitmap bitmap, int width, int height, float offX, float offY )
    {
      Bitmap scaled = new Bitmap( width, height, PixelFormat.Format32bppArgb );
      Graphics g = Graphics.FromImage( scaled );
      g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      g.DrawImage( bitmap, offX, offY, width, height );
      g.Dispose();
      return scaled;
    }

    /// <summary>
    /// Starts at PreProcess at the earliest and falls through every later stage to ShapeAnalysis.
    /// The local prcStep hides the field, which each stage method advances itself.
    /// </summary>
    private void _CountImageProcess( object data )
    {
      PrcStep prcStep = (PrcStep)data;
      if (prcStep < PrcStep.PreProcess)
      {
        prcStep = PrcStep.PreProcess;
      }
      switch (prcStep)
      {
        case PrcStep.PreProcess:
          _Preprocess();
          goto case PrcStep.PrimSegment;
        case PrcStep.PrimSegment:
          _PrimSegment();
          goto case PrcStep.SecSegment;
        case PrcStep.SecSegment:
          _SecSegment();
          goto case PrcStep.Histogram;
        case PrcStep.Histogram:
          _Histogram();
          goto case PrcStep.Clustering;
        case PrcStep.Clustering:
          _Clustering();
          goto case PrcStep.BuildBlobs;
        case PrcStep.BuildBlobs:
          _BuildBlobs();
          goto case PrcStep.ShapeAnalysis;
        case PrcStep.ShapeAnalysis:
          _ShapeAnalysis();
          break;

      }
    }

    /// <summary>
    /// Builds the working maps on the widest circle and the gradient map on the 8-pixel-wider one,
    /// so segmentation on imageROI has computed values up to its edge.
    /// </summary>
    private void _Preprocess()
    {
      // For image preprocessing.  image preprocessing.
      ip._Move3x8To3x10( vs.enhance, image16ROI );
      ip._LowPass3x10( vs.smoothing, image16ROI );
      ip._BuildColor3x10NodeGradMap( image8ROI );
      prcStep = PrcStep.PreProcess;
    }

    /// <summary>
    /// Runs the primary segmentation on imageROI: pixel flags first, then gradient basins, then the
    /// merges of pits and flats, then the areas built from them.
    /// </summary>
    private void _PrimSegment()
    {
      ip._SetLimitFlags( imageROI );
      ip._SetFlatFlags( vs.flatGrad, imageROI );
      ip._SetCrestFlags( vs.flatAngle, imageROI );
      ip._SetPxlGradDownFlags( imageROI );
      ip._BuildGradBassins( imageROI );
      ip._MergeGradientPits( imageROI );
      ip._MergeSmallDifFlats( vs.flatDif, imageROI );
      ip._BuildAreas( imageROI );
      prcStep = PrcStep.PrimSegment;
    }

    /// <summary>
    /// Traces and closes contours between areas with the contour thresholds in vs, then groups the
    /// results into regions using the kernel distance limits.
    /// </summary>
    private void _SecSegment()
    {
      ip._InitPrimaryPaths( imageROI );
      ip._MarkPrimaryPaths( vs.ctrDif, vs.ctrGrad, imageROI );
      ip._CloseContours( vs.ctrMode, vs.minCtrDif,
        vs.minCtrGrad, imageROI );
      ip._BuildRegions( vs.maxKernDistSqr, vs.minKernPcent, vs.maxKernDist, imageROI );
      prcStep = PrcStep.SecSegment;
    }

    private void _Histogram()
    {
      ip._BuildForeBackHistograms( imageROI.PixelCount, vs.thrToBack, vs.backless );
      prcStep = PrcStep.Histogram;
    }

    private void _Clustering()
    {
      ip._BuildClusters( imageROI, vs.thrToBack, vs.primSteps, vs.colorThr, 
        vs.mergeLatitude, vs.chromaWeight );
      prcStep = PrcStep.Clustering;
    }

    /// <summary>
    /// Adds one colour filter per colony class, sets the edit filter, and builds layer blobs. It
    /// then resets the manual area edits and rebuilds countROI from the count circle in vs, so any
    /// rerun from this step drops drawn areas. Example: a circle diameter of 1100 with a plate
    /// diameter of 1000 is cut to 1000.
    /// </summary>
    private void _BuildBlobs()
    {
      for(int i = 0; i < context.MethodContext.CurrentMethod.colonyClassSettings.Colonies.Count; i++)
        ip.AddColorFilter( vs[i].countMode, vs[i].filterString, vs.LayerLatitude );

      ip.editFilterIdx = editGroupIdx;
      ip.AssignClusterLayers();
      ip.BuildLayerBlobs( vs.blobSmoothing );
      prcStep = PrcStep.BuildBlobs;
      removedAreas = new List<PointF[]>();
      addedAreas = new List<PointF[]>();
      if (vs.countCircleDiameter.Value > vs.pxlPlateDiam)
      {
        vs.countCircleDiameter = vs.pxlPlateDiam;
      }
      countCenter.X = vs.countCircleX.Value;
      countCenter.Y = vs.countCircleY.Value;
      countDiam = vs.countCircleDiameter.Value;
      if (countCircle != null)
      {
        countCircle.center.X = countCenter.X;
        countCircle.center.Y = countCenter.Y;
        countCircle.diameter = countDiam;
      }
      countROI = ImageROI.Circle( vs.pxlScaledSize, vs.countCircleX.Value, vs.countCircleY.Value, vs.countCircleDiameter.Value );

    }

    private void _ShapeAnalysis()
    {
      ip.BuildItemLists( vs.shapeMode, vs.fillHoles, vs.maxBlobSize, vs.ridgeAngle, vs.maxOvlap, vs.minDist, vs.minRelSize );
    }

    /// <summary>
    /// The current count circle in scaled pixels, from which countCircle_Event rebuilds countROI.
    /// </summary>
    float countDiam;
    PointF countCenter;

    /// <summary>
    /// Polygons drawn with the area tools, replayed onto countROI whenever the count circle moves
    /// or is resized.
    /// </summary>
    List<PointF[]> removedAreas;
    List<PointF[]> addedAreas;

    /// <summary>
    /// Creates the plate and image circles with their event handlers and adds the captured view to
    /// the image manager; it runs once, when capturedView is still null.
    /// </summary>
    private void BuildCapturedView()
    {
      plateCircle = new Circle();
      plateCircle.Event += new GenericEventHandler( plateCircle_Event );
      imageCircle = new Circle();
      imageCircle.Event += new GenericEventHandler( imageCircle_Event );
      capturedMapViewer = new ScaledMapViewer( ip );
      capturedMapViewer.colorMode = ScaledMapViewer.ColorMode.Default;
      capturedView = new ImageView(
        "Captured Image", ImageView.ViewType.Map,
        scaledBmp.Size, vs.mmNominalHeight, ip );
      im.AddView( capturedView );

      capturedView.viewType = ImageView.ViewType.Map;
      capturedView.AddViewer( capturedMapViewer );
    }

    private void UpdateCapturedView()
    {
      capturedMapViewer.clipROI = wholeROI;
      plateCircle.diameter = vs.pxlPlateDiam;
      plateCircle.maxDiam = vs.pxlMaxPlateDiam;
      plateCircle.minDiam = vs.pxlMinRoiDiam;
      plateCircle.center.X = 0;
      plateCircle.center.Y = 0;
      plateCircle.color = vs.plateLimitsColor;
      plateCircle.lineWidth = vs.pxlLineWidth;

      imageCircle.diameter = vs.pxlRoiDiam;
      imageCircle.maxDiam = vs.pxlPlateDiam;
      imageCircle.minDiam = vs.pxlMinRoiDiam;
      imageCircle.center.X = vs.pxlRoiOffX;
      imageCircle.center.Y = vs.pxlRoiOffY;
      imageCircle.color = vs.imageLimColor;
      imageCircle.lineWidth = vs.pxlLineWidth;
      // The view is cropped to a circle inset 10 pixels from each side, sized from the view width
      // alone.
      System.Drawing.Drawing2D.GraphicsPath crGp = new System.Drawing.Drawing2D.GraphicsPath();
      float crInRoundedDiam = capturedView.viewSize.Width - 20;
      crGp.AddEllipse( 10, 10, crInRoundedDiam, crInRoundedDiam );
      capturedView.cropRegion = new System.Drawing.Region( crGp );
    }


    /// <summary>
    /// The four tools are created on first use. The viewers, the spiral grid and the count circle
    /// are created only together with the processed view, so the count circle's nullable values and
    /// countROI must already be set.
    /// </summary>
    private void BuildProcessedView()
    {
      if(addPointTool == null)
        addPointTool = new PointTool(resources.AddColony1, im.pointCursor, addPointTool_Event );
      if (removePointTool == null)
        removePointTool = new PointTool(resources.RemoveColony1, im.pointCursor, removePointTool_Event );
      if(addAreaTool == null)
        addAreaTool = new DrawAreaTool( resources.AddArea1, im.pointCursor, addAreaTool_Event );
      if (removeAreaTool == null)
        removeAreaTool = new DrawAreaTool(resources.RemoveArea11, im.pointCursor, removeAreaTool_Event );
      if (processedView == null)
      {
        processedMapViewer = new ScaledMapViewer( ip );
        processedMapViewer.colorMode = ScaledMapViewer.ColorMode.Default;
        colonyLayerViewer = new ColonyLayerViewer( ip );
        countRegionViewer = new RegionPathViewer( countROI.RegionPath );
        layerSelectionViewer = new LayerSelectionViewer( ip );
        layerSelectionViewer.selectCursor = im.pointCursor;
        layerSelectionViewer.Event += new GenericEventHandler( layerSelection_Event );
        colonyLayerViewer.selectedLayerColor = Color.Aquamarine;
        spiralGrid = new SpiralGrid();
        countCircle = new Circle();
        countCircle.color = Color.Red;
        countCircle.diameter = (float)vs.countCircleDiameter;
        countCircle.center.X = (float)vs.countCircleX;
        countCircle.center.Y = (float)vs.countCircleY;
        countCircle.Event += new GenericEventHandler( countCircle_Event );
        processedView = new ImageView(
          "Processed Image", ImageView.ViewType.Map,
          scaledBmp.Size, vs.mmNominalHeight, ip );
        im.AddView( processedView );
        processedView.viewType = ImageView.ViewType.Map;
        processedView.AddViewer( processedMapViewer );
        processedView.AddViewer( colonyLayerViewer );
        processedView.AddViewer( countRegionViewer );
        processedView.AddViewer( layerSelectionViewer );
        UpdateProcessedViewItems();
      }
    }

    /// <summary>
    /// Every state adds the same four items; CountRun differs only in the order in which they are
    /// added.
    /// </summary>
    private void UpdateProcessedViewItems()
    {
      if (context.State == NewAppFG2.ProcessContext.ProcessState.CountRun)
      {
        processedView.AddItem( countCircle );
        processedView.AddItem( plateCircle );
        processedView.AddItem( spiralGrid );
        processedView.AddItem( imageCircle );
      }
      else if (context.State == NewAppFG2.ProcessContext.ProcessState.CountSettings)
      {
        processedView.AddItem(countCircle);
        processedView.AddItem(imageCircle);
        processedView.AddItem(plateCircle);
        processedView.AddItem(spiralGrid);
      }
      else if (context.State == NewAppFG2.ProcessContext.ProcessState.ImageCaptureSettings)
      {
        processedView.AddItem(countCircle);
        processedView.AddItem(imageCircle);
        processedView.AddItem(plateCircle);
        processedView.AddItem(spiralGrid);
      }
      else
      {
        processedView.AddItem(countCircle);
        processedView.AddItem(imageCircle);
        processedView.AddItem(plateCircle);
        processedView.AddItem(spiralGrid);
      }
    }

    /// <summary>
    /// Pushes the current vs settings and colony-class colours into every processed-view viewer and
    /// item. The spiral grid shows only when the method's spiral mode id is non-zero. The crop
    /// circle is sized from capturedView, which must therefore already exist.
    /// </summary>
    private void UpdateProcessedView()
    {
      UpdateProcessedViewItems();

      processedMapViewer.clipROI = wholeROI;
      processedMapViewer.lightPercent = vs.lightPercent;
      processedMapViewer.satPercent = vs.satPercent;
      processedMapViewer.hueTune = vs.hueTune;
      colonyLayerViewer.clipROI = imageROI;
      colonyLayerViewer.colonyGroupPenWidth = vs.pxlLineWidth;
      colonyLayerViewer.colonyGroupColors.Clear();
      for (int i = 0; i < context.MethodContext.CurrentMethod.colonyClassSettings.Colonies.Count; i++)
      {
          // MarkColor is read as an ARGB integer.
          colonyLayerViewer.colonyGroupColors.Add(Color.FromArgb((int)context.MethodContext.CurrentMethod.colonyClassSettings.Colonies[i].MarkColor));
      }
      colonyLayerViewer.selectedGroupIdx = editGroupIdx;
      countRegionViewer.Color = vs.countRegionColor;
      countRegionViewer.Width = vs.pxlLineWidth;
      countRegionViewer.path = countROI.RegionPath;
      spiralGrid.color = vs.spiralGridColor;
      spiralGrid.center = new PointF( vs.pxlRoiOffX, vs.pxlRoiOffY );
      spiralGrid.ppmm = vs.pxlmmScaled;
      spiralGrid.gridDiam = vs.gridDiam;
      spiralGrid.lineWidth = vs.pxlLineWidth;
      spiralGrid.visible = context.MethodContext.CurrentMethod.spiralMode.id != 0;

      imageCircle.diameter = vs.pxlRoiDiam;
      imageCircle.maxDiam = vs.pxlMaxPlateDiam;
      imageCircle.minDiam = vs.pxlMinRoiDiam;
      imageCircle.center.X = vs.pxlRoiOffX;
      imageCircle.center.Y = vs.pxlRoiOffY;
      imageCircle.color = vs.imageLimColor;
      imageCircle.lineWidth = vs.pxlLineWidth;
      plateCircle.diameter = vs.pxlPlateDiam;
      plateCircle.maxDiam = vs.pxlMaxPlateDiam;
      plateCircle.minDiam = vs.pxlMinRoiDiam;
      plateCircle.center.X = vs.pxlRoiOffX;
      plateCircle.center.Y = vs.pxlRoiOffY;
      plateCircle.color = vs.plateLimitsColor;
      plateCircle.lineWidth = vs.pxlLineWidth;

      countCircle.maxDiam = vs.pxlRoiDiam;
      countCircle.minDiam = vs.pxlMinRoiDiam;
      countCircle.lineWidth = vs.pxlLineWidth;
      System.Drawing.Drawing2D.GraphicsPath prGp = new System.Drawing.Drawing2D.GraphicsPath();
      float prInRoundedDiam = capturedView.viewSize.Width - 20;
      prGp.AddEllipse( 10, 10, prInRoundedDiam, prInRoundedDiam );
      processedView.cropRegion = new System.Drawing.Region( prGp );

    }

    private void BuildCubeView()
    {
      cubeViewer = new ColorCubeViewer( ip );
      colorCubeView = new ImageView(
        "Color Cube", ImageView.ViewType.Cube,
        scaledBmp.Size, vs.mmNominalHeight, ip );
      im.AddView( colorCubeView );
      colorCubeView.AddViewer( cubeViewer );
      colorCubeView.viewType = ImageView.ViewType.Cube;
      colorCubeView.viewSize = new Size( 512, 512 );
    }

    private void UpdateCubeView()
    {
      throw new NotImplementedException( "XQ" );
    }

    ScaledMapViewer capturedMapViewer;
    Circle plateCircle;
    Circle imageCircle;
    Circle countCircle;
    ScaledMapViewer processedMapViewer;
    public ColonyLayerViewer colonyLayerViewer;
    LayerSelectionViewer layerSelectionViewer;
    RegionPathViewer countRegionViewer;
    SpiralGrid spiralGrid;
    PointTool addPointTool;
    DrawAreaTool addAreaTool;
    PointTool removePointTool;
    DrawAreaTool removeAreaTool;
    ColorCubeViewer cubeViewer;
    /// <summary>
    /// Only one interaction is active at a time; interactionGroupIdx is the colony group the point
    /// tools add to and remove from.
    /// </summary>
    ImageInteraction currentInteraction = ImageInteraction.None;
    int interactionGroupIdx;

    /// <summary>
    /// Returns false before the processed view exists and true without change if the interaction is
    /// already active. Switching turns the previous interaction off first. ColonyCount needs data
    /// as a boxed int group index.
    /// </summary>
    public bool EnableInteraction( ImageInteraction interaction, object data )
    {
      if (processedView == null)
        return false;
      if (currentInteraction == interaction)
        return true;
      if (currentInteraction != ImageInteraction.None)
        DisableInteraction();
      currentInteraction = interaction;
      switch (interaction)
      {
        case ImageInteraction.ImageDiameter:
          imageCircle.enabledInteractions = Circle.Interaction.Resize;
          return true;
        case ImageInteraction.ImageCenter:
          imageCircle.enabledInteractions = Circle.Interaction.Move;
          return true;
        case ImageInteraction.PlateDiameter:
          plateCircle.enabledInteractions = Circle.Interaction.Resize;
          return true;
        case ImageInteraction.ShapeStyle:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.RegionEvents;
          return true;
        case ImageInteraction.MinColDiam:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.RegionEvents;
          return true;
        case ImageInteraction.MaxColDiam:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.RegionEvents;
          return true;
        case ImageInteraction.LayerFilter:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.RegionEvents;
          return true;
        case ImageInteraction.ValidArea:
          countCircle.enabledInteractions = Circle.Interaction.Move | Circle.Interaction.Resize;
          countCircle.color = vs.countRegionColor;
          processedView.ClearTools();
          processedView.AddTool( addAreaTool );
          processedView.AddTool( removeAreaTool );
          im.UpdateViewTools( "Processed Image" );
          return true;
        case ImageInteraction.ColonyCount:
          int groupIdx = (int)data;
          if (processedView == null)
            return false;
          interactionGroupIdx = groupIdx;
          processedView.ClearTools();
          processedView.AddTool( addPointTool );
          processedView.AddTool( removePointTool );
          im.UpdateViewTools( "Processed Image" );
          return true;
      }
      return false;
    }

    /// <summary>
    /// Turns off whatever the current interaction enabled. For ValidArea the view is redrawn only
    /// when the count circle was still interactive, and the circle is then made transparent.
    /// </summary>
    public void DisableInteraction()
    {
      switch (currentInteraction)
      {
        case ImageInteraction.ImageDiameter:
          imageCircle.enabledInteractions = Circle.Interaction.None;
          break;
        case ImageInteraction.ImageCenter:
          imageCircle.enabledInteractions = Circle.Interaction.None;
          break;
        case ImageInteraction.PlateDiameter:
          plateCircle.enabledInteractions = Circle.Interaction.None;
          break;
        case ImageInteraction.ShapeStyle:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.None;
          break;
        case ImageInteraction.MinColDiam:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.None;
          break;
        case ImageInteraction.MaxColDiam:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.None;
          break;
        case ImageInteraction.LayerFilter:
          layerSelectionViewer.enabledInteractions = LayerSelectionViewer.Interaction.None;
          break;
        case ImageInteraction.ColonyCount:
          processedView.ClearTools();
          im.UpdateViewTools( "Processed Image" );
          break;
        case ImageInteraction.ValidArea:
          bool forceRefreshView = false;
          if (countCircle.enabledInteractions != Circle.Interaction.None)
          {
            countCircle.enabledInteractions = Circle.Interaction.None;
            countCircle.color = Color.Transparent;
            forceRefreshView = true;
          }
          if (processedView.toolsCount > 0)
          {
            processedView.ClearTools();
            im.UpdateViewTools( "Processed Image" );
          }
          if (forceRefreshView)
            im.RefreshView( "Processed Image" );
          break;
      }
      currentInteraction = ImageInteraction.None;
    }

    /// <summary>
    /// A point outside countROI is not added, but the results are still refreshed from
    /// CountResults.
    /// </summary>
    private object addPointTool_Event( object source, object eventId, object data )
    {
      PointF point = (PointF)data;
      if (countROI.Contains( point ))
        ip.colorFilterList[interactionGroupIdx].shapeFilter.AddItem( null, point );
      context.RefreshOperation( PrcStep.CountResults );
      return true;
    }

    private object removePointTool_Event( object source, object eventId, object data )
    {
      PointF point = (PointF)data;
      ip.colorFilterList[interactionGroupIdx].shapeFilter.RemoveItem( point );
      context.RefreshOperation( PrcStep.CountResults );
      return true;
    }

    /// <summary>
    /// The polygon is kept so that later circle changes can replay it, and it is ORed into countROI
    /// now.
    /// </summary>
    private object addAreaTool_Event( object source, object eventId, object data )
    {
      PointF[] area = data as PointF[];
      if (addedAreas == null)
        addedAreas = new List<PointF[]>();
      addedAreas.Add( area );
      countROI.OrRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
      context.RefreshOperation( PrcStep.CountResults );
      return true;
    }

    private object removeAreaTool_Event( object source, object eventId, object data )
    {
      PointF[] area = data as PointF[];

      if (removedAreas == null)
        removedAreas = new List<PointF[]>();
      removedAreas.Add( area );
      countROI.AndNotRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
      context.RefreshOperation( PrcStep.CountResults );
      return true;
    }

    /// <summary>
    /// A move keeps the whole count circle inside the image circle by pulling its centre inward.
    /// Example: an image diameter of 1000 and a circle of 600 allow a centre radius of 200, so
    /// (300, 400) at radius 500 becomes (120, 160). countROI is then rebuilt with removed areas cut
    /// first and added areas ORed last, so added areas win where they overlap.
    /// </summary>
    private object countCircle_Event( object source, object eventId, object data )
    {
      Circle ccircle = source as Circle;

      switch ((Circle.Interaction)eventId)
      {
        case Circle.Interaction.Move:
          PointF center = (PointF)data;
          float rad = center.Module();
          float plateRad = (vs.pxlRoiDiam - ccircle.diameter) / 2;
          if (rad > plateRad)
            center = center.Mult( plateRad ).Div( rad );
          countCenter = center;
          vs.countCircleX = center.X;
          vs.countCircleY = center.Y;
          countROI = ImageROI.Circle( vs.pxlScaledSize, countCenter, countDiam );
          if (removedAreas != null)
          {
            foreach (PointF[] area in removedAreas)
            {
              countROI.AndNotRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
            }
          }
          if (addedAreas != null)
          {
            foreach (PointF[] area in addedAreas)
            {
              countROI.OrRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
            }
          }
          ccircle.center.X = center.X;
          ccircle.center.Y = center.Y;
          context.RefreshOperation( PrcStep.RoiLimits );
          return true;
        case Circle.Interaction.Resize:
          // A resize is limited to the range from vs.pxlMinRoiDiam to vs.pxlRoiDiam before
          // countROI is rebuilt.
          float diameter = (float)data;
          if (diameter > vs.pxlRoiDiam)
            diameter = vs.pxlRoiDiam;
          if (diameter < vs.pxlMinRoiDiam)
            diameter = vs.pxlMinRoiDiam;
          vs.countCircleDiameter = diameter;
          countDiam = (float)vs.countCircleDiameter;
          countROI = ImageROI.Circle( vs.pxlScaledSize, countCenter, countDiam );
          if (removedAreas != null)
          {
            foreach (PointF[] area in removedAreas)
            {
              countROI.AndNotRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
            }
          }
          if (addedAreas != null)
          {
            foreach (PointF[] area in addedAreas)
            {
              countROI.OrRegionToRegion( new ImageROI( vs.pxlScaledSize, area ) );
            }
          }
          ccircle.diameter = diameter;
          context.RefreshOperation( PrcStep.RoiLimits );
          return true;
      }
      return true;
    }

    private object imageCircle_Event( object source, object eventId, object data )
    {
      throw new NotImplementedException( "XQ" );
    }

    /// <summary>
    /// A resized plate circle updates the plate diameter in millimetres through pxlmmScaled; other
    /// events are ignored.
    /// </summary>
    private object plateCircle_Event( object source, object eventId, object data )
    {
      Circle circle = source as Circle;
      switch ((Circle.Interaction)eventId)
      {
        case Circle.Interaction.Resize:
          float diameter = (float)data;
          circle.diameter = diameter;
          vs.mmPlateDiam = diameter / vs.pxlmmScaled;
          return true;
      }
      return true;
    }




    /// <summary>
    /// Hovering over a pixel shows its ImageProcess chain in the status label, or an empty label on
    /// any error. Hovering over or clicking a region is handled according to the active
    /// interaction.
    /// </summary>
    private object layerSelection_Event( object source, object eventId, object data )
    {
      switch ((LayerSelectionViewer.EventId)eventId)
      {
        case LayerSelectionViewer.EventId.OverPixel:
          if (data != null)
          {
            try
            {
              context.PxlInfoStatusLabel = GetPixelInfo((PointF)data);
            }
            catch
            {
              context.PxlInfoStatusLabel = string.Empty;
            }
          }
          else
            context.PxlInfoStatusLabel = string.Empty;
          break;
        case LayerSelectionViewer.EventId.OverRegion:
          ImageProcess.Region reg = data as ImageProcess.Region;
          switch (currentInteraction)
          {
            case ImageInteraction.MaxColDiam:
              return MaxDiameterOverRegion( reg );
            case ImageInteraction.MinColDiam:
              return MinDiameterOverRegion( reg );
            case ImageInteraction.ShapeStyle:
              return ShapeStyleOverRegion( reg );
            case ImageInteraction.LayerFilter:
              return BlobColorsOverRegion( reg );
          }
          break;
        case LayerSelectionViewer.EventId.ClickRegion:
          reg = data as ImageProcess.Region;
          switch (currentInteraction)
          {
            case ImageInteraction.MaxColDiam:
              return MaxDiameterClickRegion( reg );
            case ImageInteraction.MinColDiam:
              return MinDiameterClickRegion( reg );
            case ImageInteraction.ShapeStyle:
              return ShapeStyleClickRegion( reg );
            case ImageInteraction.LayerFilter:
              return context.AcceptBlobColors();
          }
          break;
      }
      return false;
    }

    /// <summary>
    /// Shows a hover preview of the colour filter. The shown colours are first reset to the kept
    /// ones; then a foreground region is tentatively rejected or accepted and the new filter string
    /// published. result records whether a previous preview differed, so leaving a region with no
    /// new change reruns from BuildBlobs to restore the kept filter.
    /// </summary>
    private bool BlobColorsOverRegion( ImageProcess.Region reg )
    {
      bool result = context.MethodContext.BlobColors != context.MethodContext.CurrentColony.KeptBlobColors;
      context.MethodContext.BlobColors = context.MethodContext.CurrentColony.KeptBlobColors;
      if ((reg != null) && reg.isFore)
      {
        // For reject mode.  Reject mode.
        if (context.Rejecting)
        {
          if (reg.layer != null && reg.layer.joint == ip.editFilter.acceptJoint)
          {
            ip.editFilter.RejectRegion( reg );
            string blobColors = ip.editFilter.GetFilterString();
            context.MethodContext.BlobColors = blobColors;
            return true;
          }
        }
        else
        {
          // A region is accepted when it has no layer, its layer is not accepted, or its layer
          // belongs to a filter after the one being edited.
          if (reg.layer == null || !reg.layer.isAccepted || reg.layer.filter.idx > ip.editFilterIdx)
          {
            if (ip.editFilterIdx == -1)
              ip.editFilterIdx = editGroupIdx;
            ip.editFilter.AcceptRegion( reg );
            string blobColors = ip.editFilter.GetFilterString();
            context.MethodContext.BlobColors = blobColors;
            return true;
          }
        }
      }
      if (result)
      {
        context.RefreshOperation( PrcStep.BuildBlobs );
      }
      return false;
    }

    private bool MaxDiameterOverRegion( ImageProcess.Region reg )
    {
      return false;
    }

    private bool MaxDiameterClickRegion( ImageProcess.Region reg )
    {
      return false;
    }

    private bool MinDiameterOverRegion( ImageProcess.Region reg )
    {
      return false;
    }

    private bool MinDiameterClickRegion( ImageProcess.Region reg )
    {
      return false;
    }

    private bool ShapeStyleOverRegion( ImageProcess.Region reg )
    {
      return false;
    }

    private bool ShapeStyleClickRegion( ImageProcess.Region reg )
    {
      return false;
    }

    /// <summary>
    /// Resizing turns the grid diameter into a vertical offset. Example: 1536 pixels over 96 mm
    /// give a nominal 80 mm size of 1280; a diameter of 1300 at distance 500 gives 492.3 and z =
    /// 7.7, limited to ±mmMaxVertDev. X and Y are refreshed from the grid centre at the same time.
    /// </summary>
    private object calibrationGrid_Event( object source, object eventId, object data )
    {
      switch ((CalibrationGrid.Interaction)eventId)
      {
        case CalibrationGrid.Interaction.Resize:
          float diameter = (float)data;
          float nomPxlHeight = 80.0f * scaledBmp.Height / vs.mmNominalHeight;
          float possibleDist = vs.mmNominalDistance * nomPxlHeight / diameter;
          float z = vs.mmNominalDistance - possibleDist;
          if (z < -vs.mmMaxVertDev)
            z = -vs.mmMaxVertDev;
          if (z > vs.mmMaxVertDev)
            z = vs.mmMaxVertDev;
          float newX = calibrationGrid.center.X / pxlmmPrimary;
          float newY = -calibrationGrid.center.Y / pxlmmPrimary;
          vs.mmCalOffZ = z;
          vs.mmCalOffX = newX;
          vs.mmCalOffY = newY;
          _resultValid = true;
          return true;
        // Each axis of the moved centre is limited to ±mmMaxHorzDev, and Y is stored negated to
        // keep the millimetre sign convention.
        case CalibrationGrid.Interaction.Move:
          PointF center = (PointF)data;
          float newOffX = (float)center.X / pxlmmPrimary;
          if (newOffX < -vs.mmMaxHorzDev)
          {
            newOffX = -vs.mmMaxHorzDev;
          }
          else if (newOffX > vs.mmMaxHorzDev)
          {
            newOffX = vs.mmMaxHorzDev;
          }
          float newOffY = (float)center.Y / pxlmmPrimary;
          if (newOffY < -vs.mmMaxHorzDev)
          {
            newOffY = -vs.mmMaxHorzDev;
          }
          else if (newOffY > vs.mmMaxHorzDev)
          {
            newOffY = vs.mmMaxHorzDev;
          }
          vs.mmCalOffX = newOffX;
          vs.mmCalOffY = -newOffY;
          _resultValid = true;
          return true;
      }
      return true;
    }

    /// <summary>
    /// Builds the pixel's chain from basin to area, region, histogram, cluster, group layer and
    /// blob, stopping at the first missing link. It returns an empty string when the pixel has no
    /// basin.
    /// </summary>
    private string GetPixelInfo( PointF cPoint )
    {
      StringBuilder info = new StringBuilder();
      int pxl = ip.NearerPxlDisp( cPoint );
      int basinIdx = ip.markMap[pxl];
      if (basinIdx > 0)
      {
        info.Append( "Point[" + cPoint.X.ToString() + ", " + cPoint.Y.ToString() + "]" );
        info.Append( "; Pxl[" + pxl.ToString() + "]" );
        ImageProcess.Basin basin = ImageProcess.Basin.list[basinIdx];
        info.Append( "; Basin[" + basinIdx.ToString() + "]" );
        ImageProcess.Area area = basin.area;
        if (area != null)
        {
          info.Append( "; Area[" + area.id.ToString() + "]" );
          ImageProcess.Region region = area.region;
          if (region != null)
          {
            info.Append( "; Reg[" + region.id.ToString() + "]" );
            ImageProcess.Histogram histogram = region.histogram;
            if (histogram != null)
            {
              info.Append( "; Hist[" + histogram.name + "]" );
              ImageProcess.Cluster cluster = region.cluster;
              if (cluster != null)
              {
                info.Append( "; PrimClus[" + cluster.idx.ToString() + "]" );
                ImageProcess.Layer layer = cluster.layer;
                if (layer != null)
                {
                  ImageProcess.LayerJoint joint = layer.joint;
                  if (joint != null)
                  {
                    ImageProcess.ColorFilter filter = joint.filter;
                    if (filter != null)
                    {
                      string groupName = vs[filter.idx].groupName;
                      info.Append( "; " + groupName + " Layer[" + joint.name + "." + layer.idx.ToString() + "]" );
                      ImageProcess.Blob blob = region.blob;
                      if (blob != null)
                      {
                        info.Append( "; Blob[" + blob.id.ToString() + "]" );
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return info.ToString();
    }

    /// <summary>
    /// Configures ip for circle finding on the reflected image and searches for the 70 mm circle,
    /// then for a 60 mm circle if none is found, throwing if both fail. diam serves as a
    /// pixels-per-millimetre scale. Example: 1536 pixels with diam 16.5 give 93.09 mm against a
    /// nominal 96, so a nominal distance of 500 becomes 484.8 and offZ 15.2.
    /// </summary>
    private static void CalibrationOffsets( Bitmap bitmap, 
      float nomHeight, float nomDist,
      out float offXmm, out float offYmm, out float offZmm, out float circularity )
    {
      offXmm = offYmm = offZmm = 0;
      int bmpWidth = bitmap.Width;
      int bmpHeight = bitmap.Height;
      float pxlmm = bmpHeight / nomHeight;
      // This reinitialises the shared ip with the calibration image, replacing any count state it
      // held.
      ip.InitProcess( bitmap );
      ip.ClearProcessItems();
      ip.maxOff = 4 * pxlmm;
      ip.radTol_pc = 7;
      ip.circError_pc = 1;
      ip.gradThr_pc = 50;
      ip.smoothing = 4;
      float centerX;
      float centerY;
      float innerDiam;
      float outDiam;
      float nomDiam = 70.0f;
      ip.CircleCalibration( nomDiam * pxlmm / 2, out centerX, out centerY, out innerDiam, out outDiam );
      if (outDiam == 0)
      {
        nomDiam = 60.0f;
        ip.CircleCalibration( nomDiam * pxlmm / 2, out centerX, out centerY, out innerDiam, out outDiam );
        if (outDiam == 0)
        {
          throw new ApplicationException( "Bad calibration image or results out of range." );
        }
      }
      float diam = (innerDiam + outDiam) / nomDiam;
      offXmm = centerX / diam;
      offYmm = -centerY / diam;
      float nomFocusHeight = bmpHeight / diam;
      float distance = nomDist * nomFocusHeight / nomHeight;
      offZmm = nomDist - distance;
      circularity = innerDiam / outDiam;
    }

    /// <summary>
    /// Picks the reflected or the transmitted nominal values by light mode, with unknown modes
    /// treated as reflected, and applies the calibration corrections. Example: rNomExposure 22.22
    /// and an intensity of 100 give factors of 2 and 2, so an exposure time of 20 becomes 0.02. A
    /// nominal gain of 1.0 with a level of −20 gives (int)(128 / 0.8 + 0.5) = 160.
    /// </summary>
    private void GetCaptureValues( out bool topLight, out bool backLight, out float exposure, out int rGain, out int gGain, out int bGain )
    {
      int vsLightMode = vs.lightMode;
      float vsExposureTime = vs.exposureTime;
      float exp, rNomGain, bNomGain, intense, redLevel, blueLevel;
      switch (vsLightMode)
      {
        // For use reflected light.  Use reflected light.
        default:
        case 1:
          topLight = true;
          backLight = false;
          exp = vs.rNomExposure;
          rNomGain = vs.rNomRedGain;
          bNomGain = vs.rNomBlueGain;
          intense = vs.rIntensity;
          redLevel = vs.rRedLevel;
          blueLevel = vs.rBlueLevel;
          break;
        case 2:
          topLight = false;
          backLight = true;
          exp = vs.tNomExposure;
          rNomGain = vs.tNomRedGain;
          bNomGain = vs.tNomBlueGain;
          intense = vs.tIntensity;
          redLevel = vs.tRedLevel;
          blueLevel = vs.tBlueLevel;
          break;
        case 3:
          topLight = true;
          backLight = true;
          exp = vs.tNomExposure;
          rNomGain = vs.tNomRedGain;
          bNomGain = vs.tNomBlueGain;
          intense = vs.tIntensity;
          redLevel = vs.tRedLevel;
          blueLevel = vs.tBlueLevel;
          break;
      }
      // For compute exposure.  Compute exposure.
      float expFactor = exp / 11.11f;
      float corrInten = (100.0f + intense) / 100.0f;
      float factor = expFactor / corrInten;
      exposure = vsExposureTime * factor / 1000;
      float corrRed = (100.0f + redLevel) / 100.0f;
      rGain = (int)(128.0f * rNomGain / corrRed + 0.5f);
      gGain = 128;
      float corrBlue = (100.0f + blueLevel) / 100.0f;
      bGain = (int)(128.0f * bNomGain / corrBlue + 0.5f);
    }

    /// <summary>
    /// Mode 1 and unknown modes take the reflected gains and levels, modes 2 and 3 the transmitted
    /// ones, while the exposure is always scaled from rNomExposure. The corrected values and the
    /// unchanged mode go to the next overload, which lights nothing for modes outside 1 to 3.
    /// </summary>
    public Bitmap PlateCapture( int lightMode, float exposure )
    {
      float nomRedGain, nomBlueGain, rInt, rr, rb;
      switch (lightMode)
      {
        // For use reflected lighting.  Use reflected lighting.
        default:
          goto case 1;
        case 1:
          // For nominal gain.  Nominal gain.
          nomRedGain = vs.rNomRedGain;
          nomBlueGain = vs.rNomBlueGain;
          // For intensity corrections.  Intensity corrections.
          rInt = vs.rIntensity;
          rr = vs.rRedLevel;
          rb = vs.rBlueLevel;
          break;
        case 2:
          goto case 3;
        case 3:
          // For nominal gain.  Nominal gain.
          nomRedGain = vs.tNomRedGain;
          nomBlueGain = vs.tNomBlueGain;
          // For intensity corrections.  Intensity corrections.
          rInt = vs.tIntensity;
          rr = vs.tRedLevel;
          rb = vs.tBlueLevel;
          break;
      }
      // Correct exposure.
      float exp = vs.rNomExposure / 11.11f;
      float inten = (100.0f + rInt) / 100.0f;
      float factor = exp / inten;
      float newExp = exposure * factor / 1000;
      // Correct gains.
      float redFactor = (100.0f + rr) / 100.0f;
      int redGain = (int)(128.0f * nomRedGain / redFactor + 0.5f);
      float blueFactor = (100.0f + rb) / 100.0f;
      int blueGain = (int)(128.0f * nomBlueGain / blueFactor + 0.5f);
      return PlateCapture( lightMode, newExp, redGain, 128, blueGain);
    }

    public Bitmap PlateCapture( int lightMode, float exposureTime, int rGain, int gGain, int bGain )
    {
      bool topLight, backLight;
      switch (lightMode)
      {
        default:
          topLight = backLight = false;
          break;
        case 1:
          topLight = true;
          backLight = false;
          break;
        case 2:
          topLight = false;
          backLight = true;
          break;
        case 3:
          topLight = true;
          backLight = true;
          break;
      }
      return PlateCapture( topLight, backLight, ref exposureTime, rGain, gGain, bGain );
    }

    /// <summary>
    /// Initialises the light port, switches the lights on and selects the first camera, switching
    /// the lights off again if selection fails. An exposure of 0 runs GetBestExposure and writes
    /// the exposure found back through the ref parameter; otherwise two frames are snapped at the
    /// given settings and the last one returned. The lights are switched off in finally, and a
    /// failure there is thrown to the caller.
    /// </summary>
    public Bitmap PlateCapture( bool topLight, bool backLight, ref float exposureSec, int rGain, int gGain, int bGain )
    {
      Bitmap capture = null;

      // For setup the lights.  Setup the lights.
      try
      {
        context.FlashDevice.DevicePortInit();
      }
      catch (SocketException socketException)
      {
        throw socketException;
      }
      catch (Exception exception)
      {
        throw exception;
      }


      try
      {
        context.FlashDevice.SetLight( topLight, backLight );

      }
      catch (IOException)
      {
        throw new IOException( resources.ImagingDeviceLightningError );
      }

      // For select imaging source.  Select imaging source.
      try
      {
        context.ImageCaptureContext.IcManager.SelectFirstDevice();
      }
      catch (Exception exception)
      {
        // For clear lights.  Clear lights.
        try
        {
          context.FlashDevice.SetLight( false, false );
        }
        catch
        {
        }
        throw exception;
      }
      // For capture image.  Capture image.
      try
      {
        if (exposureSec == 0)
        {
          float expIni = backLight ? vs.trIniExp : vs.rfIniExp;
          ImageROI region = GetImageRegion( new System.Drawing.Size( 1536, 1536 ) );
          exposureSec = GetBestExposure( expIni, rGain, gGain, bGain,
            out capture, region );
        }
        else
        {
          context.SetCurrentDeviceProperties( exposureSec, rGain, gGain, bGain );
          context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
          context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
          // For get image.  Get image.
          capture = context.ImageCaptureContext.IcManager.GetLastSnappedBitmap();
        }
      }
      finally
      {
        // For clear lights.  Clear lights.
        try
        {
          context.FlashDevice.SetLight( false, false );
        }
        catch (Exception exception)
        {
          throw exception;
        }
      }
      return capture;
    }

    /// <summary>
    /// Repeats capture and correction until the measured factor lies between 0.95 and 1.05. Each
    /// pass snaps four frames and keeps the last. A factor of 0, meaning too much saturation,
    /// quarters the exposure, or resets it to expIni once it is below 0.001. Example: 0.02 with a
    /// factor of 1.2 becomes 0.024. The loop ends early above 1.0 and throws on the twelfth pass.
    /// </summary>
    public float GetBestExposure( float expIni, int rGain, int gGain, int bGain, out Bitmap bitmap, ImageROI region )
    {
      float expTry = expIni / 1000;
      bitmap = null;
      float expFactor = 0;
      int trials = 0;
      while (expFactor > 1.05 || expFactor < 0.95)
      {
        if (trials > 10)
        {
          throw new ApplicationException( "Autoexposure failed!(" + trials.ToString() + ") Please, try again." );
        }
        context.SetCurrentDeviceProperties( expTry, rGain, gGain, bGain );
        context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
        context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
        context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
        context.SnapFrameFromCurrentDevice( settings.Default.SnapTimeout );
        // For get image.  Get image.
        bitmap = context.ImageCaptureContext.IcManager.GetLastSnappedBitmap();
        // For find exposure factor.  Find exposure factor.
        if (region == null)
          region = ImageROI.Circle( bitmap.Size, PointF.Empty, bitmap.Height * 0.75f );
        expFactor = GetExposureFactor( bitmap, region );
        if (expFactor == 0)
        {
          if (expTry < 0.001)
            expTry = expIni;
          else
            expTry /= 4.0f;
        }
        else
          expTry *= expFactor;
        if (expTry > 1.0f)
          break;
        trials++;
      }
      return expTry;
    }

    private static Bitmap PlateFromFile()
    {
      throw new NotImplementedException();
    }

    /// <summary>
    /// Builds the circle for exposure measurement from the ROI offsets plus the calibration
    /// offsets, with the scale corrected for the vertical offset. Example: height 96, distance 500
    /// and offZ 20 give 92.16 mm, so 1536 pixels give 16.67 pixels per millimetre.
    /// </summary>
    private static ImageROI GetImageRegion( System.Drawing.Size pxlSize )
    {
      // Region for snaps.
      float offX = vs.mmRoiOffX + vs.mmCalOffX;
      float offY = vs.mmRoiOffY + vs.mmCalOffY;
      float offZ = vs.mmCalOffZ;
      float diam = vs.mmRoiDiam;
      float nomDist = vs.mmNominalDistance;
      float focusHeight = vs.mmNominalHeight * (nomDist - offZ) / nomDist;
      float pxlmm = pxlSize.Height / focusHeight;
      PointF center = new PointF( offX * pxlmm, offY * pxlmm );
      float pxlDiam = diam * pxlmm;
      return ImageROI.Circle( pxlSize, center, pxlDiam );
    }

    /// <summary>
    /// Histograms all three channels of every pixel in the region, while count counts pixels once.
    /// If more than 5 % of the pixel count is at 255 it returns 0. Otherwise, scanning down from
    /// 255, lesser is the level reached after the top count/64 entries and brighter the level after
    /// count/8. Example: brighter 200 and lesser 240 give min(1.1, 1.067) = 1.067.
    /// </summary>
    private static float GetExposureFactor( Bitmap bitmap, ImageROI region )
    {
      int hlim = 256;
      int[] counts = new int[hlim];
      int grayMax = 0;
      int grayTotal = 0;
      int count = 0;
      int[] runX = region.PxlRunX;
      BitmapData data = bitmap.LockBits( new Rectangle( new Point(), bitmap.Size ), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb );
      unsafe
      {
        int* pBmp = (int*)data.Scan0;
        for (int irun = 0; irun < runX.Length; irun++)
        {
          for (int p = runX[irun++], pEnd = runX[irun]; p < pEnd; p++)
          {
            int colR, colG, colB, gray;
            colB = (int)((pBmp[p] >> 16) & 0xff);
            colG = (int)((pBmp[p] >> 8) & 0xff);
            colR = (int)((pBmp[p]) & 0xff);
            gray = colR;
            counts[gray]++;
            if (gray > grayMax)
              grayMax = gray;
            grayTotal += gray;
            gray = colG;
            counts[gray]++;
            if (gray > grayMax)
              grayMax = gray;
            grayTotal += gray;
            gray = colB;
            counts[gray]++;
            if (gray > grayMax)
              grayMax = gray;
            grayTotal += gray;
            count++;
          }
        }
      }
      bitmap.UnlockBits( data );
      if (counts[255] > 0.05 * count)
        return 0;
      // For calculate Hist-Less-ThrPc, Hist-Bright.  Calculate Hist-Less-ThrPc.
      int minorCount = 0, lesserPct = 0, lpct64 = count / 64, bpct8 = count / 8;
      int lesser = 0, brighter = 0;
      for (int g = 255; g >= 0; g--)
      {
        if (minorCount < lpct64)
        {
          minorCount += counts[g];
          lesser = g;
        }
        if (lesserPct >= bpct8)
          break;
        lesserPct += counts[g];
        brighter = g;
      }
      return Math.Min( 220.0f / brighter, 256.0f / lesser );
    }

    private unsafe float _GetCapturedMapExposureFactor()
    {
      // Assume square bitmap.  Assume square bitmap.
      int hlim = 256;
      int[] counts = new int[hlim];
      int grayMax = 0;
      int grayTotal = 0;
      int count = 0;
      int verWidth = ip.width / 3;
      int horWidth = ip.width - verWidth;
      int stopRow = ip.width / 2;
      int ini = ((stopRow - verWidth / 2) * ip.width) + (horWidth / 2);
      int end = ((stopRow + verWidth / 2) * ip.width) + verWidth;
      BitmapData data = scaledBmp.LockBits( new Rectangle( new Point(), scaledBmp.Size ), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb );

      int* pBmp = (int*)data.Scan0;
      for (int p = ini; p < end; )
      {
        for (int pEnd = p + verWidth; p < pEnd; p++)
        {
          int pixel = pBmp[p];
          for (int j = 0; j < 3; j++)
          {
            int gray;
            gray = (int)(pixel & 0xff);
            counts[gray]++;
            if (gray > grayMax)
              grayMax = gray;
            // For update gray counts.  Update gray counts.
            pixel >>= 8;
            grayTotal += pixel;
            count++;
          }
        }
        p += horWidth;
      }

      scaledBmp.UnlockBits( data );
      int minors = 0;
      int maxors = 0;
      for (int g = 7 * grayMax / 8; g < grayMax; g++)
      {
        minors += counts[g];
        maxors += g * counts[g];
      }
      float grayAver = (float)maxors / minors;

      return (200) / grayAver;
    }
    ImageManager _im;
    public ImageManager im
    {
      get { return _im; }
    }
    /// <summary>
    /// The process context gives access to the camera, the flash device, the method settings and
    /// the application state, and receives rerun requests through RefreshOperation.
    /// </summary>
    NewAppFG2.ProcessContext context;
    /// <summary>
    /// Static, so one flag is shared by all instances; RunOperationCore sets it and clears it only
    /// on completion.
    /// </summary>
    static bool _runningCore = false;
    static bool _exceptionDuringRunOperationCore = false;

    /// <summary>
    /// Besides storing the context and image manager, the constructor replaces the static vs, ip
    /// and po, so the most recently constructed instance is the one the static members work with.
    /// </summary>
    public PlateOperation( NewAppFG2.ProcessContext context, ImageManager imageManager )
    {
      this.context = context;
      _im = imageManager;
      vs = new OperationValueSource( context );
      ip = new ImageProcess();
      po = this;
    }
  }
}
