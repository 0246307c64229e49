/*
 * Sets up a horizontally filled sprite at full, scales it down, and resets its world rotation to
 * identity every frame so the bar stays level while its parent turns. SetValue clamps the fill to
 * the range 0 to 1.
 */
using UnityEngine;

public class HealthbarView : MonoBehaviour
{
    public UISprite sprite;


    void Start ()
    {
        if (sprite == null)
        {
            sprite = GetComponent<UISprite>();
        }

        sprite.fillDirection = UISprite.FillDirection.Horizontal;
        sprite.type = UISprite.Type.Filled;
        sprite.fillAmount = 1;
        transform.localScale = new Vector3(0.018f,0.023f,1f);
    }

    private void Update()
    {
        transform.rotation = Quaternion.identity;
    }

    public void SetValue(float v)
    {
        sprite.fillAmount = Mathf.Clamp(v, 0.0f, 1.0f);
    }
}
