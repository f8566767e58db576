using UnityEngine;
using UnityEngine.InputSystem;

public class FirstPersonVehicleCamera : MonoBehaviour
{
    [Header("Camera Settings")]
    public float mouseSensitivity = 0.2f;
    public float minXRotation = -60f; 
    public float maxXRotation = 60f;  
    public float minYRotation = -90f; 
    public float maxYRotation = 90f; 

    private float xRotation = 0f;
    private float yRotation = 0f;

    private Quaternion startRotation;

    private void Start()
    {
        // Offsets are applied on top of this rest pose, so the limits are relative to the seated
        // view and the look follows the car.
        startRotation = transform.localRotation;
        Cursor.lockState = CursorLockMode.Locked; 
        Cursor.visible = false; 
    }

    void Update()
    {
        if (Mouse.current == null) return;
        // While the game is paused, the view stays still.
        if (Time.timeScale == 0f) return;

        // Lecture fluide du mouvement de la souris
        Vector2 mouseDelta = Mouse.current.delta.ReadValue();
        
        // Le delta est déjà le mouvement de cette frame : on ne le multiplie pas par Time.deltaTime,
        // pour que la sensibilité ne dépende pas des FPS
        float mouseX = mouseDelta.x * mouseSensitivity;
        // With sensitivity 0.2, a 20-pixel move turns 4 degrees at any frame rate.
        float mouseY = mouseDelta.y * mouseSensitivity;

        // Vertical rotation
        xRotation -= mouseY;
        xRotation = Mathf.Clamp(xRotation, minXRotation, maxXRotation);

        // Horizontal rotation
        yRotation += mouseX;
        yRotation = Mathf.Clamp(yRotation, minYRotation, maxYRotation);

        Quaternion localRotationOffset = Quaternion.Euler(xRotation, yRotation, 0f);
        transform.localRotation = startRotation * localRotationOffset;
    }
}
