/// <summary>
/// Entry of a friend's invite code: the same entry as the serial code's (InputDialogController), on the
/// invite dialog's own prefab.
/// </summary>
public class InviteDialogController : InputDialogController
{
}
