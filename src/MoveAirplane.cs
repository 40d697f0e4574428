using UnityEngine;

/// <summary>
/// Keeps the menu's player airplane gently floating. It moves one of its children 0 to 2, the
/// models shared by several planes.
/// </summary>
public class MoveAirplane : MonoBehaviour
{
    const float FLOAT_HEIGHT = 0.15f;
    const float FLOAT_SPEED = 2f;

    Transform model;
    Vector3 modelStartPosition;
    float timer;

    internal void OnModelSwitched(int model)
    {
        if (this.model != null)
        {
            this.model.localPosition = modelStartPosition;
        }

        this.model = transform.GetChild(model);
        modelStartPosition = this.model.localPosition;
        timer = 0f;
        enabled = true;
    }

    void Update()
    {
        if (model == null)
            return;

        timer += Time.deltaTime;
        model.localPosition = modelStartPosition + Vector3.up * (Mathf.Sin(timer * FLOAT_SPEED) * FLOAT_HEIGHT);
    }
}
