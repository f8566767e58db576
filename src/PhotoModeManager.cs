using UnityEngine;
using UnityEngine.InputSystem;
using System.IO; // Nécessaire pour sauvegarder le fichier sur le disque

/// <summary>
/// Pauses the game and swaps the current view for a free-look camera. activeCamera must point at
/// whichever camera is rendering, and the vehicle script keeps it in sync.
/// </summary>
public class PhotoModeManager : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject playerHUD; 
    public GameObject photoModeUI; 

    [Header("Cameras")]
    [Tooltip("La caméra actuellement utilisée par le joueur OU le véhicule. (Sera mise à jour automatiquement)")]
    public Camera activeCamera; 
    public Camera photoCamera;

    [Header("Freecam Settings")]
    public float mouseSensitivity = 0.1f; 

    private bool isPhotoModeActive = false;
    private float rotationX;
    private float rotationY;

    void Start()
    {
        // Sécurité : si aucune caméra n'est assignée par défaut, on prend la caméra principale de la scène
        if (activeCamera == null)
        {
            // Camera.main only finds a camera tagged MainCamera. If none exists, activeCamera
            // stays null and photo mode can never open.
            activeCamera = Camera.main;
        }
    }

    void Update()
    {
        if (Keyboard.current == null) return;

        if (Keyboard.current.pKey.wasPressedThisFrame)
        {
            TogglePhotoMode();
        }

        if (isPhotoModeActive)
        {
            HandleFreecamMovement();

            if (Mouse.current.leftButton.wasPressedThisFrame)
            {
                StartCoroutine(TakeScreenshot());
            }
        }
    }

    void TogglePhotoMode()
    {
        // Sécurité : on bloque la photo si on n'a trouvé aucune caméra active
        if (activeCamera == null) return;

        isPhotoModeActive = !isPhotoModeActive;

        if (isPhotoModeActive)
        {
            // A timescale of zero stops FixedUpdate physics, but Update still runs, so input,
            // freecam look and screenshots keep working.
            Time.timeScale = 0f; 

            if (playerHUD) playerHUD.SetActive(false);
            if (photoModeUI) photoModeUI.SetActive(true);

            photoCamera.transform.position = activeCamera.transform.position;
            photoCamera.transform.rotation = activeCamera.transform.rotation;

            // Seed the look angles from the copied pose so the first mouse movement continues from
            // the current view. eulerAngles reads 0..360, so the pitch is brought into -180..180.
            Vector3 startRot = photoCamera.transform.eulerAngles;
            rotationX = startRot.x > 180f ? startRot.x - 360f : startRot.x;
            rotationY = startRot.y;

            // On coupe la caméra active de l'histoire, et on lance la Freecam
            activeCamera.enabled = false; 
            photoCamera.enabled = true;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false; 
        }
        else
        {
            Time.timeScale = 1f; 

            if (playerHUD) playerHUD.SetActive(true);
            if (photoModeUI) photoModeUI.SetActive(false);

            // On rallume la caméra active de l'histoire, et on coupe la Freecam
            activeCamera.enabled = true; 
            photoCamera.enabled = false;

            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    void HandleFreecamMovement()
    {
        if (Mouse.current != null)
        {
            Vector2 mouseDelta = Mouse.current.delta.ReadValue() * mouseSensitivity;
            rotationY += mouseDelta.x;
            rotationX -= mouseDelta.y;

            rotationX = Mathf.Clamp(rotationX, -90f, 90f);
            // Nothing here is scaled by time, so the look still responds while paused. Roll is
            // always zero, and only rotation changes, so the freecam stays where it started.
            photoCamera.transform.rotation = Quaternion.Euler(rotationX, rotationY, 0f);
        }
    }

    System.Collections.IEnumerator TakeScreenshot()
    {
        if (photoModeUI) photoModeUI.SetActive(false);
        // Wait until the frame without the UI has finished rendering. This wait ignores the
        // timescale, so it also completes while paused.
        yield return new WaitForEndOfFrame();

        string folder = Application.dataPath + "/Screenshots/";
        if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

        // Names resolve to the second, so two shots taken in the same second share one file name.
        string fileName = "Photo_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".png";
        // Read the screen now, while the UI is still hidden: a deferred capture would land on a
        // later frame that shows the UI again.
        Texture2D shot = ScreenCapture.CaptureScreenshotAsTexture();
        File.WriteAllBytes(folder + fileName, shot.EncodeToPNG());
        Destroy(shot);
        Debug.Log("Photo sauvegardée dans : " + folder + fileName);

        if (photoModeUI) photoModeUI.SetActive(true);
    }
}
