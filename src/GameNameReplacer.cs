/*
 * On wake, replaces every occurrence of the placeholder in the label with the app's product name.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameNameReplacer : MonoBehaviour
{
    [SerializeField] private Text target = null;
    [SerializeField] private string parameter = default;

    private void Awake()
    {
        target.text = target.text.Replace(parameter, Application.productName);
    }
}
