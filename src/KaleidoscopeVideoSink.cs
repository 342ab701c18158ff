/*
 * Turns camera frames into a strip of kaleidoscope triangles. When the frame format arrives,
 * OnFormatChange precomputes indexMap, which gives the camera pixel to copy into each target
 * bitmap pixel by mapping nine stacked triangles onto one triangle of the frame, with the vertex
 * order rotated between calls. OnSample then copies every frame through the map and asks the UI
 * thread to redraw. OnFormatChange must run before samples arrive; until then every map entry is
 * 0, the first frame pixel.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Kaleidoscope
{
    public class KaleidoscopeVideoSink : VideoSink
    {        
        WriteableBitmap bitmap;
        VideoFormat videoFormat;
        /// <summary>
        /// One entry per bitmap pixel in row-major order, each a pixel index (not a byte offset)
        /// into the camera frame.
        /// </summary>
        int[] indexMap;
        
        public KaleidoscopeVideoSink(WriteableBitmap bitmap)
        {
            try
            {
                this.bitmap = bitmap;
                indexMap = new int[bitmap.PixelWidth * bitmap.PixelHeight];
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }

        protected override void OnCaptureStarted() { }
        protected override void OnCaptureStopped() { }

        protected override void OnFormatChange(VideoFormat videoFormat)
        {
            try
            {
                this.videoFormat = videoFormat;

                // Side of an equilateral triangle whose height equals the frame height, since
                // height = side × √0.75; for 480 rows, 480 / 0.866 gives 554.
                int size = (int)(videoFormat.PixelHeight / Math.Sqrt(0.75));

                int xCenter = videoFormat.PixelWidth / 2;

                // For a 640×480 frame this gives leftApex (43,0), rightApex (597,0) and topApex
                // (320,479).
                Point leftApex = new Point(xCenter - size / 2, 0);
                Point rightApex = new Point(xCenter + size / 2, 0);

                Point topApex = new Point(xCenter, videoFormat.PixelHeight - 1);

                // Triangles step 60 rows and alternate their apex between column 0 and column 104.
                // With a half-height of 60, the nine calls cover rows 0 through 479; the first and
                // last are clipped by the bitmap edges.
                GenerateIndexMap(0, 0, 104, leftApex, rightApex, topApex);
                GenerateIndexMap(104, 60, 0, topApex, leftApex, rightApex);
                GenerateIndexMap(0, 120, 104, rightApex, topApex, leftApex);

                GenerateIndexMap(104, 180, 0, leftApex, rightApex, topApex);
                GenerateIndexMap(0, 240, 104, topApex, leftApex, rightApex);
                GenerateIndexMap(104, 300, 0, rightApex, topApex, leftApex);

                GenerateIndexMap(0, 360, 104, leftApex, rightApex, topApex);
                GenerateIndexMap(104, 420, 0, topApex, leftApex, rightApex);
                GenerateIndexMap(0, 480, 104, rightApex, topApex, leftApex);
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }

        private void GenerateIndexMap(int xApex, int yApex, int xBase, Point ptApex, Point ptTopBase, Point ptBotBase)
        {
            try
            {
                Point ptCenter = new Point((ptTopBase.X + ptBotBase.X) / 2, (ptTopBase.Y + ptBotBase.Y) / 2);
                Point ptCenterToBase = new Point(ptBotBase.X - ptTopBase.X, ptBotBase.Y - ptTopBase.Y);

                // h runs from the apex (0) to the base (104). The half-height grows linearly from
                // 0 to 60, so at h=52 rows −30 to 30 around yApex are filled.
                for (int h = 0; h <= 104; h++)
                {
                    // Integer interpolation of the target column; with xApex 104, xBase 0 and
                    // h=26, this gives (78·104)/104 = 78.
                    int xPane = ((104 - h) * xApex + h * xBase) / 104;

                    int yStart = -60 * h / 104;
                    int yEnd = 60 * h / 104;

                    double fractionFromApex = (double)h / 104;

                    for (int v = yStart; v <= yEnd; v++)
                    {
                        int yPane = yApex + v;

                        // Divided by 120, so at v=±60 the offset is half the base vector. From the
                        // base midpoint, that reaches ptBotBase or ptTopBase exactly.
                        double fractionFromCntr = (double)v / 120;

                        // Rows outside the bitmap are skipped, which clips the triangles centred
                        // on rows 0 and 480.
                        if (yPane >= 0 && yPane <= bitmap.PixelHeight - 1)
                        {
                            Point ptCenterLine = new Point((1 - fractionFromApex) * ptApex.X + fractionFromApex * ptCenter.X,
                                                           (1 - fractionFromApex) * ptApex.Y + fractionFromApex * ptCenter.Y);

                            Point ptSourceOriginal = new Point(ptCenterLine.X + fractionFromCntr * ptCenterToBase.X,
                                                               ptCenterLine.Y + fractionFromCntr * ptCenterToBase.Y);

                            int xOriginal = (int)ptSourceOriginal.X;
                            int yOriginal = (int)ptSourceOriginal.Y;

                            // A pixel index into the frame; OnSample multiplies it by 4 to reach
                            // the byte offset.
                            int sourceIndex = yOriginal * videoFormat.PixelWidth + xOriginal;
                            int targetIndex = bitmap.PixelWidth * yPane + xPane;

                            // Where triangles share an edge row, the later call overwrites the
                            // earlier entry.
                            indexMap[targetIndex] = sourceIndex;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }

        protected override void OnSample(long sampleTimeInHundredNanoseconds, long frameDurationInHundredNanoseconds, byte[] sampleData)
        {
            try
            {
                for (int i = 0; i < indexMap.Length; i++)
                {
                    int sourceIndex = 4 * indexMap[i];
                    // Byte 0 becomes the lowest 8 bits and byte 3 the highest, packing one 4-byte
                    // frame pixel into the int layout used by Pixels.
                    int color = sampleData[sourceIndex] | (sampleData[sourceIndex + 1] << 8)
                                | (sampleData[sourceIndex + 2] << 16) | (sampleData[sourceIndex + 3] << 24);

                    bitmap.Pixels[i] = color;
                }
                // Pixels are filled on the capture callback's thread, while Invalidate is posted
                // to the bitmap's dispatcher.
                bitmap.Dispatcher.BeginInvoke(() => // in UI thread
                {
                    bitmap.Invalidate();
                });
            }
            catch (Exception ex)
            {
                DisplayError(ex);
            }
        }
        // For displaying error messages
        private void DisplayError(Exception ex)
        {
            // The message box shows the exception type, message and stack trace, each separated by
            // a blank line.
            MessageBox.Show(ex.GetType() + "\n\n" + ex.Message + "\n\n" + ex.StackTrace,
                            "Error", MessageBoxButton.OK);
        }
    }
}
