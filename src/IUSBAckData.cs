/*
 * Exposes the USBCmd that USB acknowledgement data carries.
 */
namespace SolraDor
{
    public interface IUSBAckData {
		USBCmd USBCmd{ get;}
	}
}
