/// <summary>
/// ダイアログ情報を扱うためのModelクラス.
/// リザルト報酬のタイトルと本文を扱い、ダイアログ表示用に使います。
/// </summary>
public class TextDialogDataModel
{
	/// <summary>ダイアログの表示タイトル.</summary>
	public string title;
	/// <summary>ダイアログの表示本文.</summary>
	public string body;

	public TextDialogDataModel() { }

	/// <summary>
	/// Sets title and body together; the parameterless constructor leaves both null.
	/// </summary>
	public TextDialogDataModel(string _title, string _body)
		: this()
	{
		title = _title;
		body = _body;
	}
}
