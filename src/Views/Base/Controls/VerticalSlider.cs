/*
 * Moves a knob widget along with this widget's vertical position. On enable and on each
 * OnProgressChanged call, it rotates the knob by the Y change since the last rotation and sets the
 * knob's X on a circular arc. Awake caches both widgets and the per-degree step, and Transform
 * does nothing while either widget is missing.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Controls
{
  public class VerticalSlider : MonoBehaviour
  {
    #region [Constants]

    private const float RotationDegrees = 64f;
    private const float W = 79f;
    private const float H = 273f;
    private const float KnobStartPosX = -36f;

    #endregion

    #region [Variables]

    private UIWidget _me;
    private UIWidget _knob;
    private float _step;
    private float _prevPosY;
    private float _r;
    private float _d;

    #endregion

    #region [Methods]
    public void OnProgressChanged()
    {
      Transform();
    }

    private void OnEnable()
    {
      Transform();
    }

    private void Awake()
    {
      _me = GetComponent<UIWidget>();
      _knob = gameObject.transform.GetChild(0).FindChild("Knob").GetComponent<UIWidget>();

      // get one ForeFake for Y - coord((
      var foreFake = gameObject.transform.parent.FindChild("ForeFake").GetComponent<UIWidget>();
      var foreH = foreFake.localSize.y;
      // Y units per knob degree: a ForeFake height of 128 gives 128 / 64 = 2, so a 10-unit rise
      // turns the knob 5 degrees.
      _step = foreH / RotationDegrees;
      _prevPosY = _me.transform.localPosition.y;
      _r = 511.20255f;
      _d = _r - W;
    }

    private void Update()
    {
    }

    protected virtual void OnDrag(Vector2 delta)
    {
    }

    private void Transform()
    {
      if (_me == null || _knob == null)
      {
        return;
      }

      Rotate();
      Translate();
    }

    private void Rotate()
    {
      var mePos = _me.transform.localPosition;
      var newVal = (mePos.y - _prevPosY)/_step;
      if (Math.Abs(newVal) > 0)
      {
        _prevPosY = mePos.y;
        _knob.transform.Rotate(Vector3.forward * newVal);
      }
    }

    private void Translate()
    {
      var mePos = _me.transform.localPosition;

      double normalizedVal = mePos.y - H;
      // At y = H, elementX equals _r, so newKnobX = _r - (_r - W) + KnobStartPosX = 79 - 36 = 43.
      var elementX = Math.Sqrt((_r*_r) - (normalizedVal * normalizedVal));
      var newKnobX = elementX - _d + KnobStartPosX;

      _knob.transform.localPosition = new Vector3((float) newKnobX, _knob.transform.localPosition.y, _knob.transform.localPosition.z);
    }

    #endregion
  }
}
