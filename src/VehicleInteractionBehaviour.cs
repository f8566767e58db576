/*
 * Lets the walking player board and leave a vehicle with E. A trigger volume notices any collider
 * carrying MovementBehaviour and remembers its object. Entering hides that object, enables the
 * VehicleController and swaps to the vehicle camera; leaving places the object at exitPoint and
 * swaps back. Each switch also tells PhotoModeManager which camera is live.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class VehicleInteractionBehaviour : MonoBehaviour
{
    [Header("Références Véhicule")]
    [SerializeField] private VehicleController vehicleController;
    [SerializeField] private Transform exitPoint;
    
    [Header("Gestion des Caméras")]
    [SerializeField] private Camera playerCamera; 
    [SerializeField] private Camera vehicleCamera; 

    [Header("Liaison Mode Photo")]
    [SerializeField] private PhotoModeManager photoModeManager;

    [Header("Interface Utilisateur (UI)")]
    [SerializeField] private GameObject interactionUI;

    private GameObject playerInstance; 
    private bool isPlayerNear = false;
    private bool isInsideVehicle = false;

    private void Start()
    {
        // The scene starts on foot: driving input off, player camera on, prompt hidden.
        if (vehicleController != null) vehicleController.enabled = false;
        if (vehicleCamera != null) vehicleCamera.gameObject.SetActive(false);
        if (playerCamera != null) playerCamera.gameObject.SetActive(true);
        if (interactionUI != null) interactionUI.SetActive(false);
    }

    private void Update()
    {
        if (Keyboard.current == null) return;

        if (Keyboard.current.eKey.wasPressedThisFrame)
        {
            // Inside the vehicle, E exits whatever isPlayerNear says.
            if (isInsideVehicle)
            {
                SortirDuVehicule();
            }
            else if (isPlayerNear && !isInsideVehicle && playerInstance != null)
            {
                EntrerDansLeVehicule();
            }
        }
    }

    private void EntrerDansLeVehicule()
    {
        isInsideVehicle = true;
        // Switching the player off raises no trigger exit, so nearness is found again on exit.
        isPlayerNear = false;

        if (interactionUI != null) interactionUI.SetActive(false); 
        
        playerInstance.SetActive(false);
        vehicleController.enabled = true; 

        if (playerCamera != null) playerCamera.gameObject.SetActive(false); 
        if (vehicleCamera != null) vehicleCamera.gameObject.SetActive(true); 

        // On informe le PhotoModeManager que la caméra active est maintenant celle de la voiture
        if (photoModeManager != null) photoModeManager.activeCamera = vehicleCamera;
    }

    private void SortirDuVehicule()
    {
        isInsideVehicle = false;
        vehicleController.enabled = false; 

        // Set before reactivation, so the player appears directly at exitPoint.
        playerInstance.transform.position = exitPoint.position;
        playerInstance.transform.rotation = exitPoint.rotation;

        playerInstance.SetActive(true);

        // isPlayerNear was cleared on entry, so the prompt stays hidden until a new OnTriggerEnter
        // raises it.
        if (interactionUI != null) interactionUI.SetActive(isPlayerNear); 
        if (vehicleCamera != null) vehicleCamera.gameObject.SetActive(false); 
        if (playerCamera != null) playerCamera.gameObject.SetActive(true); 

        // On informe le PhotoModeManager que la caméra active est revenue au Joueur
        if (photoModeManager != null) photoModeManager.activeCamera = playerCamera;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<MovementBehaviour>() != null)
        {
            isPlayerNear = true;
            // The latest entering player object becomes the one hidden and restored.
            playerInstance = other.gameObject; 
            // The prompt is held back while driving.
            if (!isInsideVehicle && interactionUI != null) interactionUI.SetActive(true); 
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.GetComponent<MovementBehaviour>() != null)
        {
            isPlayerNear = false;
            if (interactionUI != null) interactionUI.SetActive(false); 
            // While driving the reference is kept, since exiting needs it to bring the player
            // back.
            if (!isInsideVehicle) playerInstance = null;
        }
    }
}
