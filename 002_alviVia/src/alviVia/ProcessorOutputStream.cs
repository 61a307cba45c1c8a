/*
 * Forwards bytes written to this stream to an eor processor's S with flag false, and vQ ends with
 * a zero-length S call flagged true.
 */
using System;


namespace alviVia
{
  internal sealed class ProcessorOutputStream : BSi
  {
    private eor processor;
    private bool closeProcessor = false;
    public ProcessorOutputStream(eor target, bool closeTarget)
    {
      this.processor = target;
      this.closeProcessor = closeTarget;
    }
    public override void vK(int value)
    {
      WQ(new byte[]{(byte) value}, 0, 1);
    }
    public override void WQ(byte[] buffer, int offset, int count)
    {
      this.processor.S(buffer, offset, count, false);
    }
    public override void vQ()
    {
      try
      {
        this.processor.S(ewY.h, 0, 0, true);
      }
      catch (Exception ex)
      {
        throw new ewr(ex);
      }
      finally
      {
        // lg runs even when that final call throws, but only if the constructor was told to close
        // the target.
        if (this.closeProcessor)
        {
         this.processor.lg();
        }
      }
    }
  }
}
