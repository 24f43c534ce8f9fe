/// <summary>
/// How a request state (continue, rescue) ended: Ok when the request went through, Cancel when it
/// did not and the player goes back to the fail menu.
/// </summary>
public enum SequenceResultType
{
	Ok,
	Cancel,
}
