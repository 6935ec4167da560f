using UnityEngine;

/// <summary>
/// A message that floats up and hides itself once it has floated.
/// </summary>
public class FloatTextMsg : MonoBehaviour
{
    [SerializeField] private float floatTime = 1f;

    public void FloatAnimate()
    {
        Animation floating = GetComponent<Animation>();
        floating.Stop();
        floating.Play();
        // A message shown again floats for the whole time.
        CancelInvoke("Hide");
        Invoke("Hide", floatTime);
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
