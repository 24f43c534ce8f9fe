/*
 * A debug MonoBehaviour for trying out Quaternion calls. On each OnGUI pass it turns originObj to
 * face targetObj. It then prints, in a 320x80 area, the offset, the rotation's Euler angles, its
 * angle-axis form, and (0,2) rotated on the XZ plane by that rotation. Update does nothing.
 */
using UnityEngine;
using System.Text;

// QuaternionのAPI確認用 
public class QuaternionTest : MonoBehaviour {

    [SerializeField]
    private GameObject originObj;
    [SerializeField]
    private GameObject targetObj;

    void Update() {
    }

    void OnGUI() {
        // 表示領域
        Rect screenRect = new Rect(0, 0, 320, 80);
        // Label表示の初期化
        GUILayout.BeginArea(screenRect);

        StringBuilder sb = new StringBuilder();

        // ターゲットとの姿勢を計算
        Vector3 delta = targetObj.transform.localPosition - originObj.transform.localPosition;
        Quaternion rot = Quaternion.LookRotation(delta);
        originObj.transform.rotation = rot;

        sb.AppendFormat("delta: {0}", delta);
        sb.AppendLine();
        sb.AppendFormat("eulerAngles: {0}", rot.eulerAngles);
        sb.AppendLine();

        float angle = 0f;
        Vector3 normal = Vector3.zero;
        rot.ToAngleAxis(out angle, out normal);
        sb.AppendFormat("ToAngleAxis angle: {0}, axis: {1}", angle, normal);
        sb.AppendLine();

        var target = new Vector2(0, 2);
        var rotated = RotXZ(rot, target);

        sb.AppendFormat("v2: {0} -> {1}", target, rotated);
        sb.AppendLine();

        GUILayout.Label(sb.ToString());

        // Label表示終了
        GUILayout.EndArea();
    }


    // XZ平面上の方向ベクトルを回転させる
    static private Vector2 RotXZ(Vector2 v, Vector2 dir) {
        // Builds a rotation facing dir on the XZ plane and rotates v by it through the other
        // overload.
        var rot = Quaternion.LookRotation(dir.XY_to_X0Z());
        return RotXZ(rot, v);
    }

    static private Vector2 RotXZ(Quaternion q, Vector2 v) {
        // v is mapped into 3D, rotated by q, and mapped back to a 2D vector.
        return (q * (v.XY_to_X0Z())).XYZ_to_XZ();
    }
}
