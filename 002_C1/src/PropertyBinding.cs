/*
 * Ties a property path to its place in an expression tree, through an owner node or a parent
 * binding, and records whether writes through it are allowed. A binding starts updatable and can
 * only be switched off. Descriptor is rebuilt from the path on every read.
 */
using System.ComponentModel;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Metadata;

internal class PropertyBinding
{
	private ExpressionNode owner;
	private PropertyBinding parent;
	public ExpressionNode Owner
	{
		get { return owner; }
		set { owner = value; }
	}

	public PropertyBinding Parent
	{
		get { return parent; }
		set { parent = value; }
	}

	private bool detached;
	public bool IsOrphan
	{
		// A binding counts as orphaned only when it has neither owner nor parent and MarkDetached
		// has not been called. Once detached, it never reports orphaned again, because nothing
		// resets the flag.
		get { return !this.detached && this.Owner == null && this.Parent == null; }
	}

	private PropertyPath accessor;
	private bool updatable;
	public void MarkDetached()
	{
		this.detached = true;
	}

	public PropertyDescriptor Descriptor
	{
		get { return this.Accessor.ToDescriptor(); }
	}

	public PropertyPath Accessor
	{
		get { return this.accessor; }
		private set { this.accessor = value; }
	}

	public bool IsUpdatable
	{
		get { return this.updatable; }
		private set { this.updatable = value; }
	}

	public void DisableUpdate()
	{
		this.IsUpdatable = false;
	}

	public PropertyBinding(PropertyPath info)
	{
		this.Accessor = info;
		this.IsUpdatable = true;
	}

	public override string ToString()
	{
		var result = this.Descriptor.ToString();
		// The suffix marks bindings on which DisableUpdate has been called.
		if (!this.IsUpdatable)
			result += " not updatable";
		return result;
	}
}
