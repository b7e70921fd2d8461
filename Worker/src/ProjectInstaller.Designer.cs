namespace Worker
{
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.ServiceProcess;

    public partial class ProjectInstaller
    {
        private IContainer components;
        private ServiceProcessInstaller WorkerServiceProcessInstaller;
        private ServiceInstaller WorkerServiceInstaller;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.WorkerServiceProcessInstaller = new ServiceProcessInstaller();
            this.WorkerServiceInstaller = new ServiceInstaller();
            //
            // WorkerServiceProcessInstaller
            //
            this.WorkerServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            this.WorkerServiceProcessInstaller.Password = null;
            this.WorkerServiceProcessInstaller.Username = null;
            // 
            // WorkerServiceInstaller
            // 
            this.WorkerServiceInstaller.Description = "Quavezo Worker";
            this.WorkerServiceInstaller.ServiceName = "Quavezo Worker";
            this.WorkerServiceInstaller.StartType = ServiceStartMode.Automatic;
            this.Installers.AddRange(new Installer[] { this.WorkerServiceProcessInstaller, this.WorkerServiceInstaller });
        }
    }
}
