/*
 * On button click, writes both dropdowns' selected indices into a text label, or an error while
 * the placeholder dropdown's value is -1, meaning nothing is chosen.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI text = default;
    [SerializeField] TMP_Dropdown dropdownWithoutPlaceholder = default;
    [SerializeField] TMP_Dropdown dropdownWithPlaceholder = default;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1
            ? "Selected values:" + "\n"
              + (dropdownWithoutPlaceholder.value).ToString() + " - "
              + (dropdownWithPlaceholder.value).ToString()
            : "Error: Please make a selection";
    }
}
