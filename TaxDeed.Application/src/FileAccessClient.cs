[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class FileAccessClient : System.ServiceModel.ClientBase<IFileAccess>, IFileAccess {
    
    public FileAccessClient() {
    }
    
    public FileAccessClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public FileAccessClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public FileAccessClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public FileAccessClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public void SaveFile(string share, string file, byte[] ba) {
        base.Channel.SaveFile(share, file, ba);
    }
    
    public byte[] GetFile(string file) {
        return base.Channel.GetFile(file);
    }
}
