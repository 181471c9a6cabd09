using Lib.RapidSheetData;

[RSDObject]
public class LocalizeData : GameMetaData {
	public string display { get; set; }				//디스플레이 텍스트
	public string kr { get; set; }					//kr 텍스트
	public string en { get; set; }					//en 텍스트

	public string GetLocalText(Language lan) {
		return lan != Language.KR ? en : kr;
	}
}
