using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scans the boxes standing on the two button plates and, when one connected chain links both
/// plates, lights the chain and may reveal the hidden boxes.
/// </summary>
public class Button : MonoBehaviour
{
    public GameObject PositiveButton;
    public GameObject NegetiveButton;
    public List<GameObject> HiddenBoxes;

    public int NumToEnergize;
    public void DetectBoxes()
    {
        RaycastHit2D hitPositive = Physics2D.Raycast(PositiveButton.transform.position, Vector3.up, 0.1f, LayerMask.GetMask("Box"));
        RaycastHit2D hitNegative = Physics2D.Raycast(NegetiveButton.transform.position, Vector3.up, 0.1f, LayerMask.GetMask("Box"));
        if (hitPositive.collider != null && hitNegative.collider != null)
        {
            bool isTwoBoxesConnected = false;
            List<Box> connectedBoxes;
            // The search starts from the box on the positive plate and sets the ref flag only if
            // it reaches the box on the negative plate.
            connectedBoxes = hitPositive.collider.gameObject.GetComponent<Box>().ButtonBoxDFS(hitNegative.collider.gameObject, ref isTwoBoxesConnected);
            if (isTwoBoxesConnected)
            {
                foreach (Box box in connectedBoxes)
                {
                    if (box.transform.Find("Light") != null)
                    {
                        box.transform.Find("Light").gameObject.SetActive(true);
                    }
                }
                // The hidden boxes turn pushable only when the linking chain holds exactly
                // NumToEnergize boxes; a longer or shorter chain lights up but hides them again.
                if (connectedBoxes.Count == NumToEnergize)
                {
                    foreach (GameObject box in HiddenBoxes)
                    {
                        // The layer a box gets back when it leaves the sea, so these boxes are hit
                        // by "Box" raycasts again.
                        box.layer = LayerMask.NameToLayer("Box");
                        box.tag = "Box";
                        box.transform.Find("HiddenLight").gameObject.SetActive(false);
                        box.transform.Find("SquareLight").gameObject.SetActive(true);

                    }
                }
                else
                {
                    foreach (GameObject box in HiddenBoxes)
                    {
                        box.layer = LayerMask.NameToLayer("Wall");
                        box.tag = "Wall";
                        box.transform.Find("HiddenLight").gameObject.SetActive(true);
                        box.transform.Find("SquareLight").gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                foreach (GameObject box in HiddenBoxes)
                {
                    // Back to the Wall layer with the "Wall" tag, so both movers treat these boxes
                    // as walls.
                    box.layer = LayerMask.NameToLayer("Wall");
                    box.tag = "Wall";
                    box.transform.Find("HiddenLight").gameObject.SetActive(true);
                    box.transform.Find("SquareLight").gameObject.SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject box in HiddenBoxes)
            {
                box.layer = LayerMask.NameToLayer("Wall");
                box.tag = "Wall";
                box.transform.Find("HiddenLight").gameObject.SetActive(true);
                box.transform.Find("SquareLight").gameObject.SetActive(false);
            }
        }
    }
}
