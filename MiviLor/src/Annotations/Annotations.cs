namespace MiviLor.Annotations
{
    using System;

    /// <summary>
    /// Specifies the details of implicitly used symbol when it is marked
    /// with [UsedImplicitly] or [UsedImplicitly(...)].
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>Symbol than can be implicitly used.</summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>Reading access of field or variable.</summary>
        Access = 1 << 0,

        /// <summary>Value assignment to field or variable.</summary>
        Assign = 1 << 1,
        
        /// <summary>
        /// Instantiation of a class or struct with a call to the constructor taking no arguments.
        /// In contrast to <see cref="InstantiatedNoFixedConstructorSignature"/> this option is useful for 
        /// classes with a single public constructor taking non-optional parameters.
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 1 << 2,
        
        /// <summary>
        /// Instantiation of the type without call to any constructor.
        /// Call to the type constructor may occur outside of visible code scope.
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 1 << 3,
    }

    /// <summary>
    /// Specifies what is considered to be used implicitly when marked
    /// with [MeansImplicitUse] or [UsedImplicitly].
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>Entity marked with attribute is considered to be used.</summary>
        Default = Itself,

        /// <summary>Entity marked with attribute is considered to be used.</summary>
        Itself = 1 << 0,
        
        /// <summary>Members of entity marked with attribute are considered to be used.</summary>
        Members = 1 << 1,

        /// <summary>Entity marked with attribute and all its members are considered to be used.</summary>
        WithMembers = Itself | Members
    }

    /// <summary>Specify if methods (in general) mutates the collection, changes its content or only use the elements.</summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Does not specify.</summary>
        None = 0,
        
        /// <summary>Only read use or information of collection data is used.</summary>
        Read = 1 << 0,
        
        /// <summary>Existing data is modified when collection or its elements are used.</summary>
        ModifyExistingContent = 1 << 1,

        /// <summary>New content is added to collection.</summary>
        UpdatedContent = ModifyExistingContent | 1 << 2 
    }

    /// <summary>
    /// Specifies the assertion type. That is, if the condition is on <c>true</c>, <c>false</c> or <c>null</c>.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Specified assertion condition should be <c>true</c>.</summary>
        IS_TRUE = 0,

        /// <summary>Specified assertion condition should be <c>false</c>.</summary>
        IS_FALSE = 1,

        /// <summary>Specified assertion condition should be <c>null</c>.</summary>
        IS_NULL = 2,

        /// <summary>Specified assertion condition should be <c>not null</c>.</summary>
        IS_NOT_NULL = 3
    }
}
