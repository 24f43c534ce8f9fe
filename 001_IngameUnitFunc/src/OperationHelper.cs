/*
 * Ends an operation by destroying the GameObject it is attached to, ignoring null.
 */
using UnityEngine;

public static class OperationHelper
{
  public static void AbortOperation(OperationBase ope)
  {
    if (ope == null) return;
    GameObject.Destroy(ope.gameObject);
  }

  public static void DefaultFailAction(Types.ResponseCode errorCode, OperationBase ope)
  {

  }
}
