using Lib.RapidSheetData;

[RSDObject]
public class GuideData : GameMetaData {
    public string kr { get; set; } //kr 텍스트
    public string en { get; set; } //en 텍스트
}
