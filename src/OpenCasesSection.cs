/*
 * Lists the inspector-set box slots and keeps each count label in step with the shop's unopened
 * packs for that box. Each open button hands its slot's box to ButtonOpenClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The owned boxes, each with its count and an open button.
/// </summary>
public class OpenCasesSection : MonoBehaviour
{
    [SerializeField] private List<BoxSlot> slots;

    public Action<Shop.Box> ButtonOpenClicked { get; set; }

    private void Awake()
    {
        foreach (var slot in slots)
        {
            var box = slot.Box;
            // The box is copied to a local before the lambda captures it. ButtonOpenClicked is
            // read when the click happens, so it must be set before the first click.
            slot.OpenButton.onClick.AddListener(() => ButtonOpenClicked(box));
        }
    }

    private void Update()
    {
        foreach (var slot in slots)
        {
            string count = Shop.Instance.GetUnopenedAssistantPacksCount(slot.Box).ToString();
            // The label is written only when the shop's count differs, so an unchanged count
            // leaves the text alone each frame.
            if (slot.Count.text != count)
                slot.Count.text = count;
        }
    }

    public Image GetBoxImage(Shop.Box box)
    {
        // First throws InvalidOperationException when no slot holds the box.
        return slots.First(s => s.Box == box).Image;
    }

    [Serializable]
    public class BoxSlot
    {
        public Shop.Box Box;
        public Button OpenButton;
        public Image Image;
        public TextV2 Count;
    }
}
