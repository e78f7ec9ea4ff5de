/*
 * Reads player 0's Rewired input, and each updateInput call refreshes an analog vector, signed
 * directions and per-call hold counters. The hold and trig queries read those counters, while the
 * is queries ask Rewired directly for this frame's press.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaInput : MonoBehaviour {
  private Rewired.Player mInput;

  public Vector2 vec;
  public int horizon, vertical;
  public int h_count, v_count;
  public int decide, cancel, focus, menu, magicR, magicL, reset;

  // 入力中判定
  public bool holdDash() {
    return cancel > 0;
  }
  public bool holdSkew() {
    return focus > 0 && cancel > 0;
  }
  public bool holdFocus() {
    return focus > 0;
  }

  public bool trigMagicR() {
    // True only on the first updateInput call of a press, because the counter climbs while held
    // and resets on release.
    return magicR == 1;
  }
  public bool trigMagicL() {
    return magicL == 1;
  }


  // 入力判定
  public bool isDecide() {
    return mInput.GetButtonDown("Decide");
  }

  public bool isCancel() {
    return mInput.GetButtonDown("Cancel");
  }

  public bool isFocus() {
    return mInput.GetButtonDown("Focus");
  }

  public bool isMenu() {
    return mInput.GetButtonDown("Menu");
  }

  public bool isMagicR() {
    return mInput.GetButtonDown("Magic");
  }

  public bool isMagicL() {
    return mInput.GetButtonDown("Skew");
  }

  public bool isReset() {
    return mInput.GetButtonDown("Reset");
  }


  // instance method
  void Awake() {
    // Must run before updateInput or any is query, since they all read mInput.
    mInput = Rewired.ReInput.players.GetPlayer(0);
  }

  public void updateInput() {
    // @Rewired
    float h = mInput.GetAxisRaw("XHorizontal");
    float v = mInput.GetAxisRaw("XVertical");

    vec = new Vector2(mInput.GetAxis("XHorizontal"), mInput.GetAxis("XVertical"));
    // Raw values are reduced to their sign, so -0.3 gives -1.
    horizon = (h > 0f) ? 1 : ((h < 0f) ? -1 : 0);
    vertical = (v > 0f) ? 1 : ((v < 0f) ? -1 : 0);

    // コンフィグで反転
    if (SaveDataManager.config_data.isMiscOn(EConfig.InversePitch)) {
      vec.y *= -1;
      vertical = vertical * -1;
    }

    // 入力カウント
    h_count = horizon == 0 ? 0 : (h_count * horizon > 0 ? h_count : 0) + horizon;
    v_count = vertical == 0 ? 0 : (v_count * vertical > 0 ? v_count : 0) + vertical;

    // @Rewired
    decide  = mInput.GetButton("Decide") ? (decide  + 1) : 0;
    cancel  = mInput.GetButton("Cancel") ? (cancel  + 1) : 0;
    focus   = mInput.GetButton("Focus")  ? (focus   + 1) : 0;
    menu    = mInput.GetButton("Menu")   ? (menu    + 1) : 0;
    magicR  = mInput.GetButton("Magic")  ? (magicR  + 1) : 0;
    magicL  = mInput.GetButton("Skew")   ? (magicL  + 1) : 0;
    reset   = mInput.GetButton("Reset")  ? (reset   + 1) : 0;
  }
}
