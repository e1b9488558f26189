/*
 * Draws calibration and verification images into DataFolder, plays them through the calibration
 * screen, the plate operation and the verification model view, and checks the measured offsets,
 * messages and stored rows. Target and VerificationPlate write PNG files and return their paths.
 * Play and OnScreen drive a ctrlCalibration hosted in a form, binding it before the test body runs
 * and unbinding it after. A successful calibration changes the offsets in use, and the later
 * failing runs in the same test must leave those offsets unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FlashGrow20;
using NewAppFG2;
using NewAppFG2.CustomControls;
using NewAppFG2.CustomControls.ModelViews;
using Xunit;

public class CalibrationTests
{
    /// <summary>
    /// A calibration target: a dark 70 mm circle on a light field, its centre moved by the offset
    /// in mm (x to the right, y upwards).
    /// </summary>
    static string Target(string name, float offXmm, float offYmm, int width = 960, int height = 960)
    {
        // Pixels per mm come from the image height alone, so a wider landscape image keeps the
        // same scale and only gains side margin; d and line are 70 mm and 1.2 mm converted to
        // pixels.
        float pxmm = height / PlateOperation.vs.mmNominalHeight, d = 70 * pxmm, line = 1.2f * pxmm;
        using (Bitmap bmp = new Bitmap(width, height))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.FromArgb(190, 190, 190));
            if (name != "blank")
                g.DrawEllipse(new Pen(Color.FromArgb(40, 40, 40), line), width / 2 + offXmm * pxmm - d / 2, height / 2 - offYmm * pxmm - d / 2, d, d);
            // The dark-centre target also fills a 30 mm disc at the exact middle, ignoring the
            // offset, inside the ring.
            if (name == "dark-centre")
                g.FillEllipse(new SolidBrush(Color.FromArgb(40, 40, 40)), width / 2 - 15 * pxmm, height / 2 - 15 * pxmm, 30 * pxmm, 30 * pxmm);
            string path = Path.Combine(DataFolder.Path, name + ".png");
            bmp.Save(path);
            return path;
        }
    }

    /// <summary>
    /// Plays the calibration screen on the target (picked for both lights) and answers its
    /// message; returns the message.
    /// </summary>
    static string Play(ctrlCalibration screen, string target, string answer)
    {
        // Stays null when no message is answered, and a StartsWith assertion on null then fails.
        string message = null;
        Ui.PickFile(target, 2);
        Ui.Press(answer, m => message = m);
        Ui.Call(screen, "lblPlay_Click", null, EventArgs.Empty);
        return message;
    }

    /// <summary>
    /// Shows the calibration screen in a form for the use, as the main window does.
    /// </summary>
    static void OnScreen(ProcessContext context, Action<ctrlCalibration> use)
    {
        using (Form form = new Form())
        {
            // The screen gets its context before it is added and shown, and SetBindings is called
            // only once the form is visible.
            var screen = new ctrlCalibration { Context = context };
            form.Controls.Add(screen);
            form.Show();
            screen.SetBindings();
            use(screen);
            screen.ClearBindings();
        }
    }

    [Fact]
    public void ACalibrationFromADrawnTargetIsStoredAndUsedAndAnOffCentreTargetFails()
    {
        ProcessContext context = StartTests.LoggedIn("administrator");
        ImageCaptureContext capture = context.ImageCaptureContext;
        // The number of stored calibration runs is read first, so the success case can be checked
        // as exactly one new row.
        string storage = context.SettingsData.storage.getString("SELECT count(*) FROM CalibrationRun");
        OnScreen(context, screen =>
        {
            Assert.StartsWith(NewAppFG2.Properties.Resources.SuccessfulCalibration, Play(screen, Target("target", 0.8f, -0.5f), "Yes"));
            Assert.Equal((int.Parse(storage) + 1).ToString(), context.SettingsData.storage.getString("SELECT count(*) FROM CalibrationRun"));
            // A target moved by (0.8, -0.5) mm must be measured within 0.15 mm on each axis, and
            // the measured X must become the offset in use.
            Assert.InRange(capture.CalibrationRun.OffsetX.Value, 0.65, 0.95);
            Assert.InRange(capture.CalibrationRun.OffsetY.Value, -0.65, -0.35);
            Assert.Equal(capture.CalibrationRun.OffsetX.Value, PlateOperation.vs.mmCalOffX);
            Assert.NotNull(context.ImageHandler.ReadImage(capture.CalibrationRun.CapturedImage));

            // A 3 mm shift in X is rejected with the offset-too-high message and leaves no valid
            // result. After discarding, the offset in use is still the one from the successful
            // run.
            Assert.StartsWith(NewAppFG2.Properties.Resources.calibration_error_offset_X_too_high, Play(screen, Target("off-centre", 3f, 0), "OK"));
            Assert.False(context.PlateOperation.CalibrationResultValid);
            Ui.Call(screen, "lblDiscard_Click", null, EventArgs.Empty);
            Assert.Equal(capture.CalibrationRun.OffsetX.Value, PlateOperation.vs.mmCalOffX);
            Assert.InRange(PlateOperation.vs.mmCalOffX, 0.65, 0.95);
        });
    }

    [Fact]
    public void ALandscapeTargetGivesItsOffsetsAndABlankLandscapeImageIsRefused()
    {
        ProcessContext context = StartTests.LoggedIn("operator");
        OnScreen(context, screen =>
        {
            // Answering No still reports success and applies the offsets measured on the 1280 ×
            // 960 image. The blank 2048 × 1536 image gets the generic refusal text.
            Assert.StartsWith(NewAppFG2.Properties.Resources.SuccessfulCalibration, Play(screen, Target("landscape", 0.8f, -0.5f, 1280), "No"));
            Assert.InRange(PlateOperation.vs.mmCalOffX, 0.65, 0.95);
            Assert.InRange(PlateOperation.vs.mmCalOffY, -0.65, -0.35);
            Assert.Equal("Bad calibration image or results out of range.", Play(screen, Target("blank", 0, 0, 2048, 1536), "OK"));
            // Here the calibration runs directly on the plate operation rather than through the
            // screen, so the ApplicationException it throws for the dark-centre image reaches the
            // test. The timer returned by PickFile is stopped after the throw.
            Timer files = Ui.PickFile(Target("dark-centre", 0, 0), 2);
            var dark = Assert.Throws<ApplicationException>(() => context.PlateOperation.RunCalibration());
            files.Stop();
            Assert.StartsWith("Transmitted light error", dark.Message);
            Ui.Call(screen, "lblDiscard_Click", null, EventArgs.Empty);
        });
    }

    /// <summary>
    /// A verification plate: ten colonies each of 1, 2 and 3 mm.
    /// </summary>
    static string VerificationPlate(bool whiteOnBlack)
    {
        // Uses mmRealHeight, not the nominal height that Target uses, so each colony's diameter in
        // pixels is size·pxmm.
        float pxmm = 960f / PlateOperation.vs.mmRealHeight;
        using (Bitmap bmp = new Bitmap(960, 960))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.FromArgb(40, 40, 40));
            // The dish is inset 4 px on the dark background. In white-on-black mode the dish is
            // dark and the colonies light; otherwise the dish is light and the colonies brown.
            g.FillEllipse(new SolidBrush(whiteOnBlack ? Color.FromArgb(30, 30, 35) : Color.FromArgb(225, 215, 190)), 4, 4, 952, 952);
            Brush colony = new SolidBrush(whiteOnBlack ? Color.FromArgb(235, 235, 225) : Color.FromArgb(120, 60, 40));
            // Each size gets a row of ten colonies centred at x = 210 + 60·i (210 to 750) and y =
            // 180 + 150·size (330, 480 and 630 for 1, 2 and 3 mm). Subtracting half the diameter
            // centres each ellipse on its point.
            for (int size = 1; size <= 3; size++)
                for (int i = 0; i < 10; i++)
                    g.FillEllipse(colony, 210 + i * 60 - size * pxmm / 2, 180 + size * 150 - size * pxmm / 2, size * pxmm, size * pxmm);
            string path = Path.Combine(DataFolder.Path, (whiteOnBlack ? "verify-wob" : "verify-bow") + ".png");
            bmp.Save(path);
            return path;
        }
    }

    [Fact]
    public void AVerificationPlateIsAdmissibleForEachSizeAndIsRecordedAndTheMethodsStayAfterAStart()
    {
        Program.Start();
        ProcessContext context = StartTests.LoggedIn("operator");
        // After Program.Start, the white-on-black verification method must exist exactly once and
        // not be discarded.
        Assert.Equal("1", context.SettingsData.storage.getString("SELECT count(*) FROM CountSettings WHERE Name='VERIFICATION_WhiteOnBlack' AND DiscardedTime IS NULL"));
        var verification = new ctrlVerification_MV(context);
        foreach (bool whiteOnBlack in new[] { false, true })
        {
            context.MethodContext.SetCurrentMethodByName(whiteOnBlack ? "VERIFICATION_WhiteOnBlack" : "VERIFICATION_BlackOnWhite");
            context.State = ProcessContext.ProcessState.Verification;
            Ui.PickFile(VerificationPlate(whiteOnBlack));
            verification.ButtonPlay();
            string ok = "10 " + NewAppFG2.Properties.Resources.OK;
            // All three size rows must report ten admissible colonies, for both plate polarities.
            Assert.Equal(new[] { ok, ok, ok }, new[] { verification.AdmissibleResults_1mm, verification.AdmissibleResults_2mm, verification.AdmissibleResults_3mm });
        }
        int id = verification.ButtonSaveCount();
        Assert.Equal(id.ToString(), context.SettingsData.storage.getString("SELECT CountRunId FROM LastVerification"));
        Assert.True((DateTime.Now - verification.LastVerificationTime.Value).TotalMinutes < 1);
        // Puts the Default method back so that a verification method is not left current.
        context.MethodContext.SetCurrentMethodByName("Default");
    }

    [Fact]
    public void AVerificationIsNeededOnlyWhenForcedAndItsIntervalHasPassed()
    {
        ImageCaptureContext capture = StartTests.LoggedIn().ImageCaptureContext;
        // With a 7-day interval, a verification 8 days old is needed only once it is forced. With
        // the force still on, one 6 days old is not needed.
        capture.DaysBetweenVerification = 7;
        capture.LastVerificationDate = DateTime.Now.AddDays(-8);
        capture.ForceNewVerification = false;
        Assert.False(capture.NeedForVerification);
        capture.ForceNewVerification = true;
        Assert.True(capture.NeedForVerification);
        capture.LastVerificationDate = DateTime.Now.AddDays(-6);
        Assert.False(capture.NeedForVerification);
    }
}
