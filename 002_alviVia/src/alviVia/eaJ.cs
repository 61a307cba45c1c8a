/*
 * Write sink that forwards every write to an optional inner BSi and copies the same bytes to an
 * optional eaC logger on one channel; Uv and vQ are forwarded but never logged.
 */
namespace alviVia {
internal sealed class eaJ : BSi {
	private eaC logger = null;
	private string channel = null;
	private byte[] singleByte = new byte[1];
	private BSi inner = null;
	
	public eaJ(BSi target, eaC log, string logChannel) {
		logger = log;
		channel = logChannel;
		inner = target;
	}
	
	public override void vK(int value) {
		if(inner != null) {
			inner.vK(value);
		}
		
		if (logger != null) {
			// Only the low 8 bits are logged, e.g. 0x1FF is logged as 0xFF.
			singleByte[0] = (byte)(value & 255);
			logger.WW(channel, singleByte, 0, 1);
		}
	}
	
	public override void vK(byte[] data) {
		WQ(data, 0, data.Length);
	}
	
	public override void WQ(byte[] data, int offset, int length) {
		if (inner != null) {
			inner.WQ(data, offset, length);
		}
		
		if (logger != null) {
			logger.WW(channel, data, offset, length);
		}
	}
	
	public override void Uv() {
		if (inner != null) inner.Uv();
	}
	
	public override void vQ() {
		if (inner != null) inner.vQ();
	}
}
}
