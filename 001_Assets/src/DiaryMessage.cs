/*
 * Holds a diary entry's two headers and optional body, stamped with local time when constructed; a
 * null or empty body leaves Body unset.
 */
using System;
namespace GoldDigger {
	[Serializable]
	public class DiaryMessage {
		public string Header;
		public string Body;
		public string Header2;
		public DateTime Time;

		public DiaryMessage(string header, string body, string header2) {
			Header = header;
			if (!string.IsNullOrEmpty(body)) {
				Body = body;
			}
			Header2 = header2;
			Time = DateTime.Now;
		}

	}

}
