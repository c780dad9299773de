/*
 * Wraps one float that is set in the constructor and can only be read afterward.
 */
namespace Cuneiform
{
    class Line
    {        
        private float average;                 

        public Line(float average)
        {
            this.average = average;
        }       

        public float Average
        {
            get { return average; }
        }
    }
}
