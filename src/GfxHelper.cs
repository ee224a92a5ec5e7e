/*
 * Stretches a sprite to fill the main orthographic camera's view. The visible world height is
 * taken as twice the orthographic size, and the width follows from the screen's aspect ratio.
 */
using UnityEngine;

public class GfxHelper : MonoBehaviour {

    public static void ResizeSprite(SpriteRenderer sr, bool keepAspect = false) {
        Transform t = sr.transform;
        t.localScale = new Vector3(1f, 1f, 1f);
        float cur_x = sr.sprite.bounds.size.x;
        float cur_y = sr.sprite.bounds.size.y;
        float scene_y = Camera.main.orthographicSize * 2f;
        // Example: orthographic size 5 on a 1920x1080 screen gives a view 10 units high and about
        // 17.78 wide.
        float scene_x = scene_y * Screen.width / Screen.height;
        Vector3 s = new Vector3(1f, 1f, 1f);
        if (keepAspect) {
            // Uniform scale fitted to height, so a sprite wider than the screen's aspect is
            // cropped at the sides and a narrower one leaves gaps.
            s.y = scene_y / cur_y;
            s.x = s.y;
        } else {
            s.x = scene_x / cur_x;
            s.y = scene_y / cur_y;
        }
        t.localScale = s;
    }

    public static void ResizeSpriteScale(SpriteRenderer sr, float fScale, bool keepAspect = false) {
        Transform t = sr.transform;
        t.localScale = new Vector3(1f, 1f, 1f);

        float cur_x = sr.sprite.bounds.size.x;
        float cur_y = sr.sprite.bounds.size.y;
        float scene_y = Camera.main.orthographicSize * 2f;
        float scene_x = scene_y * Screen.width / Screen.height;
        Vector3 s = new Vector3(1f, 1f, 1f);
        if (keepAspect) {
            // Uniform scale fitted to fScale times the view width; without keepAspect, fScale is
            // not used and the sprite stretches exactly as in ResizeSprite.
            s.x = fScale * scene_x / cur_x;
            s.y = s.x;
        } else {
            s.x = scene_x / cur_x;
            s.y = scene_y / cur_y;
        }
        t.localScale = s;
    }
}
