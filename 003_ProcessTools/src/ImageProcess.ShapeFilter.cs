/*
 * Computes a colony count and the sample volume it stands for. SetSpiralCount resets both totals,
 * then walks up to six rings bounded by consecutive gridDiam values times ppmm, counting colonies
 * where each ring overlaps the count region and stopping once limCount is reached. SetSpreadCount
 * counts the whole region in one pass.
 */
using System.Drawing;

namespace ProcessTools
{
   public partial class ImageProcess {

      public partial class ShapeFilter {

         public void SetSpiralCount(float[] partialVolume, int limCount,
            ImageROI countRegion, float[] gridDiam, float ppmm, Size colorSize) {
            this.UpdateCountRegion(countRegion);
            this.countedVolume = 0.0f;
            this.ClearAllCircleInLimitsMarks();
            this.countedColonies = 0;
            // gridDiam needs seven entries and partialVolume six. The limit is checked before each
            // ring, so the last ring counted can push the total past limCount.
            for (int i = 0; i < 6 && countedColonies < limCount; i++) {
               ImageROI angular = ImageROI.Ring(colorSize, 0.0, 0.0, gridDiam[i] * ppmm, gridDiam[i + 1] * ppmm);
               ImageROI partial = ImageROI.AndRegion(countRegion, angular);
               this.countedColonies += this.CountRegion(partial);
               // Each ring adds its partialVolume scaled by the share of its pixels inside the
               // region. For example, 10 with 400 of 800 pixels adds 5.
               this.countedVolume += (partialVolume[i] * partial.PixelCount) / angular.PixelCount;
            }
         }

         public void SetSpreadCount(ImageROI countRegion, float inoculatedVolume, float plateDiam,
            ImageROI validRegion, float validFraction) {
            this.UpdateCountRegion(countRegion);
            // Assumption about uniform spread on VALID area
            this.countedVolume = inoculatedVolume * validFraction;
            this.countedColonies = this.CountRegion(countRegion);
         }
      }

   }
}
