/*
 * Bundles four public fields; Methods_NS stores one instance of this class as the current context.
 */
using System;

namespace NextStep.Definitions
{
    public class CGLContextObj
    {
        public GLIContext rend;
        public GLIFunctionDispatch disp;
        public CGLPrivateObj priv;
        public Object stak;
    }
}
