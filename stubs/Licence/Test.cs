// Stand-in for the licence check of the Cuneiform helper. The real check cannot be had here, so
// this one always answers as a machine without a licence does: Ok stays true, which keeps the
// trial limits of CuneiformHelper in force. There is no key and nothing passes it.
namespace Cuneiform.OCRPaged
{
    public class Test
    {
        private bool ok = true;

        public bool Ok
        {
            get { return ok; }
        }
    }
}
