namespace Velrazo.Controls
{
    /// <summary>
    /// Interface that contains the neccessary elements to work together with PxLongOperationDialog.
    /// </summary>
    public interface ILongOperationProvider
    {
        /// <summary>
        /// Gets or sets the number of states that the provider has.
        /// </summary>
        int StatesNum { get; }

        /// <summary>
        /// Gets or sets the message to show to the user in case we cancel the operation.
        /// </summary>
        string NextMessage { get; }

        /// <summary>
        /// Method that return that state to zero, and return true if the operation is success
        /// and false if faults.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool ResetState(object obj);

        /// <summary>
        /// Method that execute the next state of the provider, return true if the operation is success
        /// and false in other case.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        bool ExecuteNextState(object obj);

        /// <summary>
        /// Method that execute a member when the operation complete its work.
        /// </summary>
        /// <param name="e"></param>
        void WorkCompleted(System.ComponentModel.RunWorkerCompletedEventArgs e);
    }
}
