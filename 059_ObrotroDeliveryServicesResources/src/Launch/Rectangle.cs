/*
 * Immutable integer pair that DisplaySize.CreateAbsolute uses for absolute dimensions; X and Y are
 * fixed at construction.
 */
namespace Obrotro.DeliveryServices.ResourcesCommon.Models.Launch
{
    public class Rectangle
    {
        private readonly int x;
        private readonly int y;

        public Rectangle(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public int X {
            get { return x; }
        }

        public int Y {
            get { return y; }
        }
    }
}
