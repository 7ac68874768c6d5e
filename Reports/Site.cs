/*
 * Provides a minimal ISite that binds the one component to the one container given to the
 * constructor. Design mode is set false there and never changes. The name starts empty and can be
 * set by callers.
 */
using System.ComponentModel;

namespace ElreVan.Reports {
    /// <summary>
    /// Class to initialize the component containing the report viewer.
    /// </summary>
	public class Site : System.IServiceProvider, System.ComponentModel.ISite {
		private System.ComponentModel.IComponent component;
		private System.ComponentModel.IContainer container;
		private bool designMode;
		private string name = string.Empty;

		public Site(System.ComponentModel.IContainer container, System.ComponentModel.IComponent component) {
			this.component = component;
			this.container = container;
			this.designMode = false;
		}
		public virtual System.ComponentModel.IComponent Component {
			get {
				return component;
			}
		}
		public virtual System.ComponentModel.IContainer Container {
			get {
				return container;
			}
		}
		public virtual bool DesignMode {
			get {
				return designMode;
			}
		}
		public string Name {
			get {
				return name;
			}
			set {
				name = value;
			}
		}
		/// <summary>
		/// Offers no services: every request returns null whatever the type asked for.
		/// </summary>
		public virtual object GetService(System.Type serviceType) {
			return null;
		}
	}
}
